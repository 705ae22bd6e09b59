/*
 * Builds a daily chart of one account's "Daily Quality" metric from the start of the previous
 * month to the start of the next one. Each row's value is moved into one column named by its
 * Series, and the rows are summed per timestamp in the database. The sums come back as parallel
 * lists, one per series.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Service.OrgServices.Data
{
    public class DailyTotalsByQualityWithLastYears : BaseAccountDataService, IDataProvider
    {
        public DailyTotalsByQualityWithLastYears(InternalContext internalContext, string accountNumber) : base(internalContext, accountNumber) { }

        public async Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters)
        {
            // The account id returned by the permission check scopes every row the query below
            // reads.
            var accountId = await IsHavePermissionToAccessData();
            var time = DateTime.Now;
            // Example: on 15 March at 10:00 this is 1 February 00:00 and the next bound is 1 April
            // 00:00, both inclusive, so the last bucket may be the first day of next month.
            var firstDayOfPreviousMonth = new DateTime(time.AddMonths(-1).Year, time.AddMonths(-1).Month, 1, 0, 0, 0);
            var nextMonth = DateTime.Now.AddMonths(1);
            var lastDayOfMonth = new DateTime(nextMonth.Year, nextMonth.Month, 1, 0, 0, 0);
            // Each row contributes its value to at most one column and zero to the others, so
            // summing per CategoryDateTime gives per-day series totals. "Estimated" rows dated
            // before today count as Estimated, and from today on as Projected. Rows outside the
            // account's actual start and end dates are dropped.
            var data = await InternalContext.CoreRepo.AccountMeterDataMetrics.Items
                .Include(a => a.Account)
                .Select(x => new
                {
                    x.AccountId,
                    CategoryDateTimeStr = x.CategoryDateTime.ToString("yyyy-MM-01 00:00:00"),
                    x.CategoryDateTime,
                    x.Metric,
                    Actual = x.Series == "Actual" ? x.SeriesValue : 0M,
                    Final = x.Series == "Final" ? x.SeriesValue : 0M,
                    Substituted = x.Series == "Substituted" ? x.SeriesValue : 0M,
                    Estimated = x.Series == "Estimated" && x.CategoryDateTime < DateTime.Today ? x.SeriesValue : 0M,
                    Projected = x.Series == "Estimated" && x.CategoryDateTime >= DateTime.Today ? x.SeriesValue : 0M,
                    Missing = x.Series == "Missing" ? x.SeriesValue : 0M,
                    SameTimeLastYear = x.Series == "Same Time Last Year" ? x.SeriesValue : 0M,
                    x.Account,
                })
                .Where(x => x.AccountId == accountId && x.CategoryDateTime >= x.Account.ActualStartDate && x.CategoryDateTime <= x.Account.ActualEndDate)
                .Where(x => x.Metric == "Daily Quality")
                .Where(x => x.CategoryDateTime >= firstDayOfPreviousMonth && x.CategoryDateTime <= lastDayOfMonth)
                .GroupBy(x => x.CategoryDateTime)
                .Select(x =>
                new
                {
                    x.Key,
                    Actual = x.Sum(z => z.Actual),
                    Final = x.Sum(z => z.Final),
                    Substituted = x.Sum(z => z.Substituted),
                    Estimated = x.Sum(z => z.Estimated),
                    Projected = x.Sum(z => z.Projected),
                    Missing = x.Sum(z => z.Missing),
                    SameTimeLastYear = x.Sum(z => z.SameTimeLastYear),
                }).ToListAsync();
            // Every list is projected from the same materialized result, so index i in each list
            // belongs to the timestamp at TimeList[i].
            return new DailyConsumptionChartData()
            {
                TimeList = data.Select(x => x.Key).ToList(),
                Actual = data.Select(x => x.Actual).ToList(),
                Final = data.Select(x => x.Final).ToList(),
                Substituted = data.Select(x => x.Substituted).ToList(),
                Estimated = data.Select(x => x.Estimated).ToList(),
                Projected = data.Select(x => x.Projected).ToList(),
                Missing = data.Select(x => x.Missing).ToList(),
                LastYear = data.Select(x => x.SameTimeLastYear).ToList(),
            };
        }
    }
}
