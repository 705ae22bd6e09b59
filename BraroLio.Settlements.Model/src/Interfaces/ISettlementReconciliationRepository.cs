/*
 * Declares an async, cancellable repository call that loads RM17 market transactions and yields a
 * result or null.
 */
using System.Threading.Tasks;

namespace BraroLio.Settlements.Model.Interfaces
{
    public partial interface ISettlementReconciliationRepository
    {
        public Task<RM17ResultInfo?> LoadRm17_MarketTransactions(RM17RequestInfo request, CancellationToken cancellationToken);

    }
}
