using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// The area-to-region pair of one area.
    /// </summary>
    public interface IAreaRegion
        :IEntityInstance<
            AreaRegionDataDto,
            AreaRegionUpdateDto>
    {
    }
}
