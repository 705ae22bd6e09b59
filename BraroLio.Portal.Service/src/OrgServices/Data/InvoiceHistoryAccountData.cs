/*
 * Builds the monthly billed chart for one account from its invoice summary rows in roughly the
 * last nine months, ordered oldest first. The parameters argument is not read.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Service.OrgServices.Data;

public class InvoiceHistoryAccountData(InternalContext internalContext, string accountNumber)
    : BaseAccountDataService(internalContext, accountNumber), IDataProvider
{
    public async Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters)
    {
        // The cutoff is DateTime.Now minus nine months, including time of day, and the comparison
        // is strict, so a row starting exactly at the cutoff is excluded.
        var monthlyInvoices = await InternalContext.CoreRepo.MetricInvoiceSummaries.Items
            .Include(n => n.Account)
            .Where(x => x.Account.AccountNumber == AccountNumber && x.MonthStart > DateTime.Now.AddMonths(-9))
            .OrderBy(x => x.MonthStart).ToListAsync();

        // All four lists share the same index order, so entry i of each belongs to the same month.
        return new MonthlyBilledChartData()
        {
            MonthlyBilledTimeList =
                monthlyInvoices.Select(x => x.MonthStart).ToList(),
            MonthlyBilledPaid = monthlyInvoices.Select(x => x.TotalPaid).ToList(),
            MonthlyBilledUnpaid = monthlyInvoices.Select(x => x.TotalUnpaid).ToList(),
            MonthlyBilledOverdue = monthlyInvoices.Select(x => x.TotalOverdue).ToList()
        };
    }
}
