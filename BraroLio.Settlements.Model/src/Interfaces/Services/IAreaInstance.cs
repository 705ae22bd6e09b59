/*
 * Editable area instance that also carries a settable region reference.
 */
using BraroLio.Portal.Model.Interface;


namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface IAreaInstance
        :IEntityInstance<
            AreaDataDto,
            AreaUpdateDto>
    {
        IAreaRegion Region { get; set; }

    }
}
