using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;
public interface IExternalInvoice
{
    /// <summary>
    /// Get summary of invoices for a specific account number
    /// This method retrieves a summary of invoices for a given account number, filtering by the last 120 days.
    /// </summary>
    /// <param name="AccountNumber"></param>
    /// <param name="maxNum"></param>
    /// <param name="lookBackDays"></param>
    /// <returns><list type="InvoiceSummaryDto"></list></returns>
    Task<List<ExternalInvoiceSummaryDto>> GetSummary(string AccountNumber, int maxNum=100000, int lookBackDays = 120);
    /// <summary>
    /// Get summary of invoices for all accounts
    /// </summary>
    /// <param name="maxNum"></param>
    /// <param name="lookBackDays"></param>
    /// <returns><list type="InvoiceSummaryDto"></list></returns>
    Task<List<ExternalInvoiceSummaryDto>> GetSummary(int maxNum = 100000, int lookBackDays = 120);

    /// <summary>
    /// Filters by last update time rather than count and lookback days.
    /// </summary>
    Task<List<ExternalInvoiceSummaryDto>> GetSummary(string AccountNumber,DateTime lastUpdated);
}
