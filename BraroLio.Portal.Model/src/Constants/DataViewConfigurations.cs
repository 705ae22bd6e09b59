/*
 * Builds chart view settings for one account and site. Each factory returns a new
 * DataViewConfiguration with a fixed duration, interval, compare type and title, plus one query
 * for each plotted series. Each query reads IntervalMeterData or SiteAttributes and carries its
 * chart type, axis titles and x field. Null account or site become empty strings on the
 * configuration and on each query's account argument. Query names interpolate the raw account, so
 * account "123" gives "Consumption_123" and null gives "Consumption_". Series for a right-hand
 * axis set YAxisSide "right" and YAxisOverlaying "y".
 */
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Model.Constants;

/// <summary>
/// DataViewConfigurations provides static methods to create DataViewConfiguration objects
/// for consumption, time-of-use, demand, and billing history views.
/// </summary>
public static class DataViewConfigurations
{
    /// <summary>
    /// Creates a DataViewConfiguration for consumption data.
    /// </summary>
    /// <param name="accountNumber">The customer account number. Defaults to empty string if null.</param>
    /// <param name="siteCode">The site code. Defaults to empty string if null.</param>
    /// <returns>A configured DataViewConfiguration for consumption data visualization.</returns>
    public static DataViewConfiguration Consumption(string accountNumber, string siteCode) =>
        new DataViewConfiguration
        {
            Account = accountNumber ?? string.Empty,
            SiteCode = siteCode ?? string.Empty,
            Duration = "last month",
            Interval = "day",
            DefaultCompareConfigType = "Consumption",
            ShowCompareConfigSelection = false,
            EnableConsolidate = true,
            #region Queries
            Queries = new()
            {
                new(
                    $"Consumption_{accountNumber}",
                    nameof(IntervalMeterData),
                    new("StackedColumn", PlotChartType.Bar.ToString(), 
                        $"Quality", $"Consumption (E)", "", false, null, null, null, null, 
                        nameof(IntervalMeterData.ReadDateTime), null, null) {
                            YAxisTitle = "Consumption (kWh)",
                            XAxisTitle = "Meter Read Date"
                    }, $"Quality", $"Consumption (E)", accountNumber ?? string.Empty
                    ),
                new (
                    $"Generation_{accountNumber}",
                    nameof(IntervalMeterData),
                    new("", PlotChartType.Line.ToString(),
                        "", $"Generation (B)", "", false, null, null, null, "Linear",
                        $"{nameof(IntervalMeterData.ReadDateTime)}", "2", null) {
                            YAxisTitle = "Generation (kWh)",
                            XAxisTitle = "Meter Read Date",
                            YAxisSide = "right",
                            YAxisOverlaying = "y"
                    }, "", $"Generation (B)", accountNumber ?? string.Empty
                )
            },
            #endregion
            Display = new()
            {
                Title = "Consumption"
            }
        };

    /// <summary>
    /// Creates a DataViewConfiguration for time-of-use consumption data.
    /// </summary>
    /// <param name="accountNumber">The customer account number. Defaults to empty string if null.</param>
    /// <param name="siteCode">The site code. Defaults to empty string if null.</param>
    /// <returns>A configured DataViewConfiguration for time-of-use data visualization.</returns>
    public static DataViewConfiguration TimeOfUse(string accountNumber, string siteCode) =>
        new DataViewConfiguration
        {
            Account = accountNumber ?? string.Empty,
            SiteCode = siteCode ?? string.Empty,
            Duration = "last 6 months",
            Interval = "month",
            MinimumIntervalPeriod = 1,
            MinimumInterval = 30,
            DefaultCompareConfigType = "TimeOfUse",
            ShowCompareConfigSelection = false,
            EnableConsolidate = true,
            #region Queries
            Queries = new()
            {
                new(
                    $"TimeOfUse_{accountNumber}",
                    nameof(IntervalMeterData),
                    new("StackedColumn", PlotChartType.Bar.ToString(), 
                        "Tou", $"Consumption (E)", "", false, null, null, null, null, 
                        nameof(IntervalMeterData.ReadDateTime), null, null){
                            YAxisTitle = "Consumption (kWh)",
                            XAxisTitle = "Meter Read Date"
                    },
                    "Tou",
                    $"Consumption (E)",
                    accountNumber ?? string.Empty
                )
            },
            #endregion
            Display = new()
            {
                Title = "Time Of Use"
            }
        };

    /// <summary>
    /// Builds a demand view covering the last month at a "30 minutes" interval, with consolidation
    /// off and four series. kW is drawn as scatter-lines and kVA as a line; both read
    /// IntervalMeterData. Power factor is a line on a right-hand axis overlaying the first.
    /// Capacity reads SiteAttributes and passes "hv" where the Generation series passes "Linear".
    /// All four use ReadDateTime as the x field. Names use hyphens, so account "123" gives
    /// "DetailedDemand-Pf-123".
    /// </summary>
    public static DataViewConfiguration DetailedDemand(string accountNumber, string siteCode) =>
        new DataViewConfiguration
        {
            Account = accountNumber ?? string.Empty,
            SiteCode = siteCode ?? string.Empty,
            Duration = "last month",
            Interval = "30 minutes",
            ShowCompareConfigSelection = false,
            DefaultCompareConfigType = "DetailedDemand",
            EnableConsolidate = false,
            Queries = new()
            {
                new (
                    $"DetailedDemand-DemandKW-{accountNumber}",
                    nameof(IntervalMeterData),
                    new ("", PlotChartType.ScatterLines.ToString(), "", $"DemandkW", "Demand Chart", false,
                        new SubPlotLineAttributes { position = "Top Right", color = "80869E" },
                        new SubPlotLineAttributes { position = "Top Right", color = "80869E" }, null, null,
                        nameof(IntervalMeterData.ReadDateTime), null, null) { YAxisTitle = "Demand kW or kVA", XAxisTitle = "Date" },
                    "", "DemandkW", accountNumber ?? string.Empty
                ),
                new (
                    $"DetailedDemand-DemandKVA-{accountNumber}",
                    nameof(IntervalMeterData),
                    new ("", PlotChartType.Line.ToString(), "", $"DemandkVA", "Demand Chart", false,
                        new SubPlotLineAttributes { position = "bottom right", color = "80869E" },
                        new SubPlotLineAttributes { position = "bottom right", color = "80869E", width = 2m, opacity = 1m }, null, null,
                        nameof(IntervalMeterData.ReadDateTime), null, null) { YAxisTitle = "Demand kW or kVA", XAxisTitle = "Date" },
                    "", "DemandkVA", accountNumber ?? string.Empty
                ),
                new (
                    $"DetailedDemand-Pf-{accountNumber}",
                    nameof(IntervalMeterData),
                    new ("", PlotChartType.Line.ToString(), "", $"Pf", "Demand Chart", false,
                        null, null, "1", null,
                        $"{nameof(IntervalMeterData.ReadDateTime)}", "2", null) {
                            YAxisTitle = "Power Factor",
                            XAxisTitle = "Date",
                            YAxisSide = "right",
                            YAxisOverlaying = "y"
                        },
                    "", "Pf", accountNumber ?? string.Empty
                ),
                new (
                    $"DetailedDemand-Capacity-{accountNumber}",
                    nameof(SiteAttributes),
                    new ("", PlotChartType.Line.ToString(), "", $"Capacity", "Demand Chart", false,
                        null, null, null, "hv",
                        $"{nameof(IntervalMeterData.ReadDateTime)}", null, null) { YAxisTitle = "Capacity", XAxisTitle = "Date" },
                    "", "Capacity", accountNumber ?? string.Empty
                )
            },
            Display = new()
            {
                Title = "Detailed Demand"
            }
        };

    /// <summary>
    /// Creates a DataViewConfiguration for billing history data.
    /// </summary>
    /// <param name="accountNumber">The customer account number. Defaults to empty string if null.</param>
    /// <param name="siteCode">The site code. Defaults to empty string if null.</param>
    /// <returns>A configured DataViewConfiguration for billing history data visualization.</returns>
    public static DataViewConfiguration BillingHistory(string accountNumber, string siteCode) =>
        new DataViewConfiguration
        {
            Account = accountNumber ?? string.Empty,
            SiteCode = siteCode ?? string.Empty,
            Duration = "last 12 months",
            Interval = "1 month",
            ShowCompareConfigSelection = false,
            MinimumIntervalPeriod = 0,
            DefaultCompareConfigType = "BillingHistory",
            EnableConsolidate = false,
            #region Queries
            Queries = new()
            {
                new(
                    $"BilledInvoices_{accountNumber}",
                    nameof(SiteAttributes),
                    new("StackedColumn", PlotChartType.Bar.ToString(), 
                        "", $"Invoice Total", "Invoice History", false, null, null, null, null, 
                        $"{nameof(SiteAttributes.InvoiceMonth)}", null, null) {
                            YAxisTitle = "Cost ($)",
                            XAxisTitle = "Month"
                    },
                    "", $"Invoice Total", accountNumber ?? string.Empty,
                    null, nameof(SiteAttributes.InvoiceMonth)
                ),
                new (
                    $"CO2Emission_{accountNumber}",
                    nameof(SiteAttributes),
                    new("", PlotChartType.Line.ToString(), "", $"CO2 Emission", "Invoice History", false,
                        null, null, null, "Linear",
                        $"{nameof(SiteAttributes.InvoiceMonth)}", "2", null) {
                            YAxisTitle = "(CO2) Tonnes",
                            XAxisTitle = "Month",
                            YAxisSide = "right",
                            YAxisOverlaying = "y"
                    },
                    "", $"CO2 Emission", accountNumber ?? string.Empty,
                    null, nameof(SiteAttributes.InvoiceMonth)
                ),
            },
            #endregion
            Display = new()
            {
                Title = "Billing History"
            }
        };

    /// <summary>
    /// Creates a DataViewConfiguration for billed demand data.
    /// </summary>
    /// <param name="accountNumber">The customer account number. Defaults to empty string if null.</param>
    /// <param name="siteCode">The site code. Defaults to empty string if null.</param>
    /// <returns>A configured DataViewConfiguration for billed demand data visualization.</returns>
    public static DataViewConfiguration BilledDemand(string accountNumber, string siteCode) =>
        new DataViewConfiguration
        {
            Account = accountNumber ?? string.Empty,
            SiteCode = siteCode ?? string.Empty,
            Duration = "last 6 months",
            Interval = "month",
            ShowCompareConfigSelection = false,
            DefaultCompareConfigType = "BilledDemand",
            EnableConsolidate = false,
            Queries = new()
            {
                new (
                    $"BilledDemand-DemandKW-{accountNumber}",
                    nameof(SiteAttributes),
                    new ("", PlotChartType.Bar.ToString(), "", $"BilledActualDemandKw", "Demand Chart", false,
                        null, null, null, null,
                        $"{nameof(SiteAttributes.InvoiceMonth)}", null, null) {
                            YAxisTitle = "Max Demand kW or kVA",
                            XAxisTitle = "Month",
                            TraceHoverTemplate = "%{x|%b-%y}, %{y}<br>%{customdata[4]|%d-%b-%Y %I:%M %p}"
                    },
                    "", "BilledActualDemandKw", accountNumber ?? string.Empty,
                    null, $"{nameof(SiteAttributes.InvoiceMonth)}"
                ),
                new (
                    $"BilledDemand-DemandKVA-{accountNumber}",
                    nameof(SiteAttributes),
                    new ("", PlotChartType.Bar.ToString(), "", $"BilledActualDemandKVA", "Demand Chart", false,
                        null, null, null, null,
                        $"{nameof(SiteAttributes.InvoiceMonth)}", null, null) {
                            YAxisTitle = "Max Demand kW or kVA",
                            XAxisTitle = "Month",
                            TraceHoverTemplate = "%{x|%b-%y}, %{y}<br>%{customdata[4]|%d-%b-%Y %I:%M %p}"
                        },
                    "", "BilledActualDemandKVA", accountNumber ?? string.Empty,
                    null, $"{nameof(SiteAttributes.InvoiceMonth)}"
                ),
                new (
                    $"BilledDemand-Pf-{accountNumber}",
                    nameof(SiteAttributes),
                    new ("", PlotChartType.Line.ToString(), "", $"BilledPowerFactor", "Demand Chart", false,
                        null, null, "1", null,
                        $"{nameof(SiteAttributes.InvoiceMonth)}", "2", null) {
                            YAxisTitle = "Power Factor",
                            XAxisTitle = "Date",
                            YAxisSide = "right",
                            YAxisOverlaying = "y"
                        },
                    "", "BilledPowerFactor", accountNumber ?? string.Empty,
                    null, $"{nameof(SiteAttributes.InvoiceMonth)}"
                ),
                new (
                    $"BilledDemand-Capacity-{accountNumber}",
                    nameof(SiteAttributes),
                    new ("", PlotChartType.Line.ToString(), "", $"Capacity", "Demand Chart", false,
                        null, null, null, "hv",
                        $"{nameof(SiteAttributes.InvoiceMonth)}", null, null) { YAxisTitle = "Capacity", XAxisTitle = "Date" },
                    "", "Capacity", accountNumber ?? string.Empty,
                    null, $"{nameof(SiteAttributes.InvoiceMonth)}"
                )
            },
            Display = new()
            {
                Title = "Billed Demand"
            }
        };
}
