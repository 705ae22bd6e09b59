/*
 * Loads daily meter consumption series for an account and holds them in fields for the page to
 * render. Each time parameters are set, it fetches the "DailyTotalsByQualityWithLastYears" data
 * through the cascaded OrgService and casts the result to DailyConsumptionChartData. It then
 * copies each quality series into its own list and asks for a re-render. The constructor sets a
 * date range covering the last month and fills the generation series with random values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Common.Helpers;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Pages.Accounts.DataContent;

[Authorize]
public partial class DailyMeterData : ComponentBase
{
    [Parameter] public required string OrgCode { get; set; }

    [Parameter] public required string AccountNumber { get; set; }

    [CascadingParameter] public required OrgService OrgService { get; set; }

    private DateRange _dateRange;
    
    /// <summary>
    /// These lists are null until the first successful load and are replaced as whole lists on each
    /// fetch.
    /// </summary>
    private List<DateTime> _dailyTimeList;
    private List<decimal> _dailyActualValues;
    private List<decimal> _dailyFinalValues;
    private List<decimal> _dailySubstitutedValues;
    private List<decimal> _dailyEstimatedValues;
    private List<decimal> _dailyProjectedValues;
    private List<decimal> _dailyMissingValues;
    private List<decimal> _dailyLastYearValues;
    private List<decimal> _dailyGenerationValues;

    /// <summary>
    /// Constructor
    /// </summary>
    public DailyMeterData()
    {
        // set date range to 1 month
        var date = DateTime.Now;
        date = date.AddMonths(-1);

        // Both ends of the range are cut to midnight, and the generation series gets one value per
        // day, counting both ends. For example, from Feb 15 to Mar 15 in a non-leap year gives 28
        // days plus 1, so 29 values.
        _dateRange = new DateRange(date.Date, DateTime.Now.Date);
        
        // for now, generate dummy generation up data
        _dailyGenerationValues = DummyDataHelper.GenerateRandomNumbersDecimal((DateTime.Now.Date - date.Date).Days + 1, 0, 100);
    }
     

    protected async override Task OnParametersSetAsync()
    {
        await SetDailyConsumptions();
    }
    

    private async Task<DailyConsumptionChartData> GetDailyConsumptions(string accountNumber)
    {
        // Get all the daily consumption data for the account
        var data = await
            OrgService.Api.Account[accountNumber]
                .Data["DailyTotalsByQualityWithLastYears"]
                .Execute(new Dictionary<string, string>());

        // The explicit cast fails if the API returns an object of another type.
        return (DailyConsumptionChartData)data;
    }

    private async Task SetDailyConsumptions()
    {
        // With no account number, nothing is fetched and the lists keep their previous contents.
        if (string.IsNullOrEmpty(AccountNumber))
        {
            return;
        }
        
        var data = await GetDailyConsumptions(AccountNumber);

        _dailyTimeList = data.TimeList;
        _dailyActualValues = data.Actual;
        _dailyEstimatedValues = data.Estimated;
        _dailyProjectedValues = data.Projected;
        _dailySubstitutedValues = data.Substituted;
        _dailyMissingValues = data.Missing;
        _dailyFinalValues = data.Final;
        _dailyLastYearValues = data.LastYear;
        
        // Requests a re-render once all the lists have been reassigned.
        StateHasChanged();
    }
}
