/*
 * Builds the cost-breakdown chart for one account from its invoice charge breakdown rows. It finds
 * the latest month start present, sums TotalAmount per Category over rows from that month onward,
 * and returns the categories sorted by total, largest first. The parameters argument is not read.
 */
using System.Data.SqlTypes;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Service.OrgServices.Data;

public class InvoiceBreakdownAccountData(InternalContext internalContext, string accountNumber)
    : BaseAccountDataService(internalContext, accountNumber), IDataProvider
{
    public async Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters)
    {
        var metricInvoiceChargeBreakDowns = await InternalContext.CoreRepo.MetricInvoiceChargeBreakDowns.Items
            .Include(n => n.Account)
            .Where(n => n.Account.AccountNumber == AccountNumber).ToListAsync();

        // Fallback for an account with no rows; the second query then returns nothing and the
        // chart has empty lists.
        var latestMonthStart = SqlDateTime.MinValue.Value;
        if (metricInvoiceChargeBreakDowns.Any())
            latestMonthStart = metricInvoiceChargeBreakDowns.Max(n => n.MonthStart);


        // Grouping runs in memory after ToListAsync; e.g. latest-month rows A=10, A=5, B=20 give
        // labels [B, A] and values [20, 15].
        var costBreakdowns = (await InternalContext.CoreRepo.MetricInvoiceChargeBreakDowns.Items
                .Include(n => n.Account)
                .Where(x => x.Account.AccountNumber == AccountNumber && x.MonthStart >= latestMonthStart).ToListAsync())
            .GroupBy(x => x.Category).Select(x => new
            {
                Category = x.Key,
                Total = x.Sum(n => n.TotalAmount)
            }).OrderByDescending(x => x.Total).ToList();

        // Labels and values are parallel lists, so index i of each describes the same category.
        return new CostBreakdownChartData()
        {
            CostBreakdownLabels = costBreakdowns.Select(x => x.Category).ToList(),
            CostBreakdownValues = costBreakdowns.Select(x => (double)x.Total).ToList()
        };
    }
}
