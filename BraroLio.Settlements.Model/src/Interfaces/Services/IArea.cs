/*
 * Editable area entity whose instances can also be fetched by participant code, area code and a
 * case detail query.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface IArea : IEntity<IAreaInstance,
        AreaDataDto,
        AreaUpdateDto,
        AreaQueryDto,
        AreaItemDto>
    {
        IAreaInstance this[
            string participantCode,
            string AreaCode,
            AreaCaseDetailQueryDto caseDetailQuery] { get; }
    }
}
