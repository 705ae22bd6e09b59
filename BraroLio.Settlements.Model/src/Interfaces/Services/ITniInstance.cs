/*
 * Editable TNI instance that also exposes a settable settlement site collection.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ITniInstance
        :IEntityInstance<
            TniDataDto,
            TniUpdateDto>
    {

        ISettlementSite Sites { get; set; }
    }
}
