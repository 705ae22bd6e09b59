/*
 * Carries the outcome of an RM17 load. Loaded, Status and the originating request are fixed at
 * construction, while the row count, the stage flags and the reply transaction are settable and
 * can be assigned afterwards.
 */
namespace BraroLio.Settlements.Model.Interfaces
{
    public record RM17ResultInfo(
        bool Loaded,
        string Status,
        RM17RequestInfo Request
        )
    {
        public int RowsLoaded { get; set; }
        public bool MarketTransactionRegisterLoaded { get; set; }
        public bool MarketTransactionsProcessedLoaded { get; set; }
        public bool MarketTransactionFound { get; set; }
        public bool MarketReplyFound { get; set; }
        public BraroLio.Portal.Model.Models.ExternalOrgs.TransactionRecord ReplyTransaction { get; set; }
    }
}
