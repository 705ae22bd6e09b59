/*
 * Builds chart data of monthly time-of-use energy totals for one account, covering about the past
 * year. Execute checks access through the base class and loads the account's "Daily TOU" metric
 * rows. It pivots each row's Series label into one of seven named columns, then groups the rows by
 * month in memory and sums each column. The result is a set of parallel lists with one entry per
 * month.
 */
using Dapper;
using FluentValidation;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;
namespace BraroLio.Portal.Service.OrgServices.Data
{
    public class MonthlyTotalsByTou : BaseAccountDataService, IDataProvider
    {

        public MonthlyTotalsByTou(InternalContext internalContext, String? accountNumber) : base(internalContext, accountNumber)
        {
        }

        public async Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters)
        {
            // The account id returned here is the only account filter applied in the query below.
            var accountId = await IsHavePermissionToAccessData();
            var firstReferDate = DateTime.Now.AddMonths(-12);
            // The window runs from the first of the month twelve months back to just before the
            // first of next month. A run in month M therefore covers months M-12 through M,
            // thirteen calendar months.
            var firstDayOfMonth = new DateTime(firstReferDate.Year, firstReferDate.Month, 1, 0, 0, 0);
            var secondReferDate = DateTime.Now.AddMonths(1);
            var lastDayOfMonth = new DateTime(secondReferDate.Year, secondReferDate.Month, 1, 0, 0, 0);
            // Each row's SeriesValue lands in at most one of the seven columns, and the rest get
            // zero. A Series outside these seven names adds zero everywhere. Rows must also fall
            // within the account's actual start and end dates.
            var accountMeterDataMetricList = await InternalContext.CoreRepo.AccountMeterDataMetrics.Items.Include(a => a.Account)
                .Select(x => new
                {
                    AccountId = x.AccountId,
                    CategoryDateTimeStr = x.CategoryDateTime.ToString("yyyy-MM-01 00:00:00"),
                    CategoryDateTime = x.CategoryDateTime,
                    Metric = x.Metric,
                    Peak = x.Series == "Peak" ? x.SeriesValue : (decimal)0,
                    Offpeak = x.Series == "Offpeak" ? x.SeriesValue : (decimal)0,
                    Shoulder = x.Series == "Shoulder" ? x.SeriesValue : (decimal)0,
                    Generation = x.Series == "Generation" ? x.SeriesValue : (decimal)0,
                    Flat = x.Series == "Flat" ? x.SeriesValue : (decimal)0,
                    ControlledLoad = x.Series == "ControlledLoad" ? x.SeriesValue : (decimal)0,
                    Other = x.Series == "Other" ? x.SeriesValue : (decimal)0,
                    Account = x.Account
                })
                .Where(x => x.AccountId == accountId &&
                            x.CategoryDateTime >= x.Account.ActualStartDate && x.CategoryDateTime <= x.Account.ActualEndDate
                            && x.Metric == "Daily TOU")
                .Where(x => x.CategoryDateTime >= firstDayOfMonth && x.CategoryDateTime < lastDayOfMonth)
                .ToListAsync();

            
            // Grouping by the month-start string sums all daily rows of a month. Groups keep the
            // order in which each month first appears in the unsorted query result.
            var groupedlist = accountMeterDataMetricList
                .GroupBy(x => x.CategoryDateTimeStr)
                .Select(z => new
                {
                    CategoryDateTime = z.Key,
                    Peak = z.Sum(t => t.Peak),
                    Offpeak = z.Sum(t => t.Offpeak),
                    Shoulder = z.Sum(t => t.Shoulder),
                    Generation = z.Sum(t => t.Generation),
                    Flat = z.Sum(t => t.Flat),
                    ControlledLoad = z.Sum(t => t.ControlledLoad),
                    Other = z.Sum(t => t.Other),
                })
                .ToList();


            // The lists share an index, so entry i of every list belongs to the same month.
            // DateTime.Parse turns the key back into that month's first day at midnight.
            return new MonthlyConsumptionsChartData
            {
                MonthlyTimeList = groupedlist.Select(x => DateTime.Parse(x.CategoryDateTime)).ToList(),
                MonthlyGenerationConsumptions = groupedlist.Select(x => x.Generation).ToList(),
                MonthlyPeakConsumptions = groupedlist.Select(x => x.Peak).ToList(),
                MonthlyOffPeakConsumptions = groupedlist.Select(x => x.Offpeak).ToList(),
                MonthlyShoulderConsumptions = groupedlist.Select(x => x.Shoulder).ToList(),
                MonthlyFlatConsumptions = groupedlist.Select(x => x.Flat).ToList(),
                MonthlyControlledLoadConsumptions = groupedlist.Select(x => x.ControlledLoad).ToList(),
                MonthlyOtherConsumptions = groupedlist.Select(x => x.Other).ToList(),
            };
        }


    }

}
