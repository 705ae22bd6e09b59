using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// External payment summaries, capped by count and look-back window.
/// </summary>
public interface IExternalPayments
{
    // List of Payments
    Task<List<ExternalPaymentSummaryDto>> GetSummary(string AccountNumber, int maxNum = 100000, int lookBackDays = 120);

    // List of Payments
    Task<List<ExternalPaymentSummaryDto>> GetSummary(int maxNum = 100000, int lookBackDays = 120);

    // List of payments that have changed
    Task<List<ExternalPaymentSummaryDto>> GetSummary(string AccountNumber, DateTime lastUpdated);
}
