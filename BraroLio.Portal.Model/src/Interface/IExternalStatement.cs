/*
 * Lists external statement summaries for an account from a date, with maxNum defaulting to 100000.
 */
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface
{
    public interface IExternalStatement
    {
        Task<List<ExternalStatementSummaryDto>> GetSummary(string accountNumber, DateTime fromDate, int maxNum = 100000);
    }
}
