/*
 * Editable region entity whose instances can also be fetched by participant code, region code and
 * a case detail query.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface IRegion : IEntity<IRegionInstance,
        RegionDataDto,
        RegionUpdateDto,
        RegionQueryDto,
        RegionItemDto>
    {
        IRegionInstance this[string participantCode, string regionCode, RegionCaseDetailQueryDto caseDetailQuery] { get; }
    }
}
