using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// One region, as returned by the IRegion lookups.
    /// </summary>
    public interface IRegionInstance
        :IEntityInstance<
            RegionDataDto,
            RegionUpdateDto>
    {
    }
}
