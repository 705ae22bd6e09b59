/*
 * Loads one account's daily meter reads and turns them into four Plotly charts: stacked
 * consumption bars, generation bars, demand lines with power factor on a second axis, and a
 * month-by-weekday heat map. OnSecuredAccessAsync fetches the data through OrgService and times
 * the call. It then hands the result to DrawGraph, which fills the trace lists and layouts held in
 * the chart fields. Title and SubTitle read the shared state (_dataInProgress, _data, _reads,
 * _timeInMs), so their text changes once a load finishes.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;
using BarMode = Plotly.Blazor.LayoutLib.BarModeEnum;
using MarkerLine = Plotly.Blazor.Traces.BarLib.MarkerLib.Line;
using YLine = Plotly.Blazor.Traces.ScatterLib.MarkerLib.Line;

namespace BraroLio.Portal.Client.Pages.Accounts.DataPages;

[Authorize]
[Route("/Org/{OrgCode}/Account/{AccountNumber}/Data/DailyMeterData/{Command?}")]
public partial class DailyMeterData
{
    #region Injected objects + properties
    [Inject]  
    private Blazored.LocalStorage.ILocalStorageService localStorage {get;set;}
    [Inject]
    private NavigationManager NavManager { get; set; }
    [Parameter] 
    public required string OrgCode { get; set; }
    [Parameter] 
    public required string AccountNumber { get; set; }
    /// <summary>
    /// Starts empty and is rebuilt in OnParametersSet, so the trail follows the current
    /// AccountNumber.
    /// </summary>
    private List<BreadcrumbItem> Breadcrumbs { get; set; } = new List<BreadcrumbItem>();
    [Parameter]
    public required string? Command { get; set; }
    #endregion

    #region Buisness logic

    /// <summary>
    /// Starts true so Title and SubTitle show loading text before the first fetch; it stays true if
    /// the fetch or cast throws before it is cleared.
    /// </summary>
    private bool _dataInProgress = true;
    private string Title()
    {
        // _data is null until the first successful load, so the date range is added only after
        // that.
        if (_dataInProgress || _data is null) return $"Account {AccountNumber} Daily Summary"; 
        
        return $"Account {AccountNumber} Daily Summary - {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}";
    }

    private string SubTitle()
    {
        if (_dataInProgress) return "loading....";
        // For example, 30 reads fetched in 120 ms gives "Loaded 30 reads in 120ms".
        return $"Loaded {_reads} reads in {_timeInMs}ms";
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // The last crumb points at this page and is disabled as the current location.
        Breadcrumbs = new List<BreadcrumbItem>()
        {
             new BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home")),
             new BreadcrumbItem("Accounts", NavManager.GetOrgUrl("/Accounts")),
             new BreadcrumbItem($"{AccountNumber}", NavManager.GetOrgUrl($"/Account/{AccountNumber}")),
             new BreadcrumbItem("Meter Data", NavManager.GetOrgUrl($"/Account/{AccountNumber}/Data/DailyMeterData"), disabled: true)
        };
    }

    async Task OnSecuredAccessAsync(OrgService orgService)
    {
        try
        {
            // Set again on each call so a reload shows the loading subtitle until it completes.
            _dataInProgress = true;
            var timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            // An empty dictionary passes no arguments. If the result is not a DailyMeterReadData,
            // the cast throws and the catch below handles it.
            var raw = (await orgService.Api.Account[AccountNumber].Data["RawDailyData"].Execute(new Dictionary<string, string>() { })); // Account must be instance of meter with data to procude graph
            _data = (DailyMeterReadData)raw;
            // The elapsed time covers only the API call and the cast, not chart building.
            timer.Stop();
            _dataInProgress = false;

            _timeInMs = timer.ElapsedMilliseconds;
            _reads = _data.Values.Count();

            // With no reads DrawGraph is skipped, so every trace list keeps its empty initial
            // value.
            if (_reads > 0)
            {
                DrawGraph(_data);
            }

            // Only the consumption chart is refreshed explicitly here, and only once its reference
            // has been set.
            if (_chartConsumption is not null)
            {
                await _chartConsumption.React();
            }
        }
        catch (Exception ex)
        {
            // Errors are only written to the console, so the page keeps its loading subtitle.
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Receives one (date, value) pair per calendar day in each DrawGraph call, including
    /// placeholders for days without a read.
    /// </summary>
    private readonly List<(DateTime, DailyMeterReadData.DailyValue )> _categories = new List<(DateTime, DailyMeterReadData.DailyValue)>();

    private void DrawGraph(DailyMeterReadData rawData)
    {
        long toolBarMarginPx = 10,
             actualLineWidthPx = 2,
             demandLineWidthPx = 4,
             dataQualityBarWidthPx =30;

        var dates = new List<DateTime>();
        var peak = new List<decimal>();
        var offPeak = new List<decimal>();
        var shoulder = new List<decimal>();
        var import = new List<decimal>();
        var maxKw = new List<decimal>();
        var maxKVA = new List<decimal>();
        var powerFactor = new List<decimal>();

        var fromDate = rawData.FromDate.Date;
        var toDate = rawData.ToDate.Date;

        var data = rawData.Values;
        // Walks every day from FromDate to ToDate inclusive, so 1-Mar to 3-Mar gives three points.
        // A read matches only if its ReadDate equals the midnight value exactly; a read with a
        // time part counts as missing.
        for (var dt = fromDate; dt <= toDate; dt = dt.AddDays(1))
        {
            dates.Add(dt);
            // If several reads share a date, the first one in Values wins.
            var v = data.Where(x => x.ReadDate == dt).FirstOrDefault();
            if (v == null)
            {
                // Placeholder for a gap: DataVersion -1, SiteCode "Missing" and ReadQuality 1000.
                // Its readings keep whatever DailyValue gives by default.
                v = new DailyMeterReadData.DailyValue() { ReadDate = dt, DataVersion = -1, SiteCode = "Missing", ReadQuality = 1000 };
            }

            _categories.Add((dt, v));
            peak.Add(v.Peak);
            offPeak.Add(v.OffPeak);
            shoulder.Add(v.Shoulder);
            import.Add(v.Import);

            var mxKw = v.MaxKw;
            var mxKVA = v.MaxKVA;
            
            maxKw.Add(mxKw);
            maxKVA.Add(mxKVA);
            // Power factor is kW divided by kVA, rounded to two places; 80 kW over 100 kVA gives
            // 0.80. A kVA of zero or less gives 0 instead of dividing.
            powerFactor.Add(mxKVA > 0 ? Math.Round((mxKw) / (mxKVA), 2) : 0);
        }


        #region Consumption 


        _chartConsumptionData = new List<ITrace>();
        var peakBar = new Plotly.Blazor.Traces.Bar();
        _chartConsumptionData.Add(peakBar);
        // Every trace uses the same d-MMM-yy labels (5-Mar-24 style), so bars and lines line up
        // day by day.
        peakBar.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        peakBar.Y = peak.Select(x => (object)x).ToList();
        peakBar.Name = "Peak";
        peakBar.Marker = new Plotly.Blazor.Traces.BarLib.Marker();
        peakBar.Marker.Color = "#2b8cbe";
        peakBar.Marker.Line = new MarkerLine();
        peakBar.Marker.Line.Width = 0;

        var shoulderBar = new Plotly.Blazor.Traces.Bar();
        _chartConsumptionData.Add(shoulderBar);
        shoulderBar.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        shoulderBar.Y = shoulder.Select(x => (object)x).ToList();
        shoulderBar.Name = "Shoulder";
        shoulderBar.Marker = new Plotly.Blazor.Traces.BarLib.Marker();
        shoulderBar.Marker.Color = "#a6bddb";
        shoulderBar.Marker.Line = new MarkerLine();
        shoulderBar.Marker.Line.Width = 0;

        var offPeakBar = new Plotly.Blazor.Traces.Bar();
        _chartConsumptionData.Add(offPeakBar);
        offPeakBar.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        offPeakBar.Y = offPeak.Select(x => (object)x).ToList();
        offPeakBar.Name = "OffPeak";
        offPeakBar.Marker = new Plotly.Blazor.Traces.BarLib.Marker();
        offPeakBar.Marker.Color = "#ece7f2";
        offPeakBar.Marker.Line = new MarkerLine();
        offPeakBar.Marker.Line.Width = 0;

        // Stacking puts the Peak, Shoulder and OffPeak bars on top of each other for each day.
        // BarGap 0 makes the bars touch, and the axis cannot go below zero.
        _chartConsumptionLayout.BarMode = BarMode.Stack;
        _chartConsumptionLayout.BarGap = 0;
        _chartConsumptionLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>
        {
            new Plotly.Blazor.LayoutLib.YAxis
            {
                MinAllowed = 0,

            }
        };
        // Leaves only a small top margin above the plot.
        _chartConsumptionLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = toolBarMarginPx };

        #endregion

        #region Generation

        _chartGenerationData = new List<ITrace>();
        var generationBar = new Plotly.Blazor.Traces.Bar();
        _chartGenerationData.Add(generationBar);
        generationBar.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        // The generation chart plots each day's Import value.
        generationBar.Y = import.Select(x => (object)x).ToList();
        generationBar.Name = "Generation";
        generationBar.Marker = new Plotly.Blazor.Traces.BarLib.Marker();
        generationBar.Marker.Color = "#2b8cbe";
        generationBar.Marker.Line = new MarkerLine();
        generationBar.Marker.Line.Width = 0;

        _chartGenerationLayout.BarMode = BarMode.Stack;
        _chartGenerationLayout.BarGap = actualLineWidthPx;
        _chartGenerationLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>
        {
            new Plotly.Blazor.LayoutLib.YAxis
            {
                MinAllowed = 0,

            }
        };
        _chartGenerationLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = toolBarMarginPx };

        #endregion

        #region demand

        _chartDemandData = new List<ITrace>();
        var dmand1 = new Plotly.Blazor.Traces.Scatter();
        _chartDemandData.Add(dmand1);
        dmand1.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        dmand1.Y = maxKw.Select(x => (object)x).ToList();
        dmand1.Name = "kW Demand";
        dmand1.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        dmand1.Marker = new Plotly.Blazor.Traces.ScatterLib.Marker();
        dmand1.Marker.Color = "#2b8cbe";
        dmand1.Marker.Line = new YLine();
        dmand1.Marker.Line.Width = demandLineWidthPx;
        // The two demand traces share the left axis "y"; power factor goes on "y2" because it is
        // on a 0 to 1 scale.
        dmand1.YAxis = "y";

        var dmand2 = new Plotly.Blazor.Traces.Scatter();
        _chartDemandData.Add(dmand2);
        dmand2.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        dmand2.Y = maxKVA.Select(x => (object)x).ToList();
        dmand2.Name = "kVA Demand";
        dmand2.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        dmand2.Marker = new Plotly.Blazor.Traces.ScatterLib.Marker();
        dmand2.Marker.Color = "#ece7f2";
        dmand2.Marker.Line = new YLine();
        dmand2.Marker.Line.Width = demandLineWidthPx;
        dmand2.YAxis = "y";

        var dmand3 = new Plotly.Blazor.Traces.Scatter();
        _chartDemandData.Add(dmand3);
        dmand3.X = dates.Select(x => x.ToString("d-MMM-yy")).ToList<object>();
        dmand3.Y = powerFactor.Select(x => (object)x).ToList();
        dmand3.Name = "Power Factor";
        dmand3.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        dmand3.Marker = new Plotly.Blazor.Traces.ScatterLib.Marker();
        dmand3.Marker.Color = "#FF0000";
        dmand3.Marker.Line = new YLine();
        dmand3.Marker.Line.Width = demandLineWidthPx;
        dmand3.YAxis = "y2";

        // The first entry in this list defines axis y and the second defines y2. y2 sits on the
        // right over y, is fixed to 0 to 1, and shows percentage ticks.
        _chartDemandLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>()
        {
            new Plotly.Blazor.LayoutLib.YAxis()
            {
                MinAllowed = 0,
                Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title(){Text = "Max demand in Kw KVA"},
                Side = Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Left
            },
            new Plotly.Blazor.LayoutLib.YAxis()
            {
                Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title(){Text = "Power Factor"},
                Side = Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Right,
                TickFormat = "1%",
                MaxAllowed = 1,
                MinAllowed = 0,
                Overlaying = "y",

            }
        };

        // Uses a wider top margin than the bar charts.
        _chartDemandLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = dataQualityBarWidthPx };

        #endregion

        #region HeatMap 

        // Columns group by month number only, so the same month in different years merges into one
        // column. They sort by number, so a November to February range shows Jan, Feb, Nov, Dec.
        var columns = dates.GroupBy(x => x.Month)
            .Select(x => new { Mth = x.Key, Label = $"{x.Min():MMM}", From = x.Min(), To = x.Max() })
            .OrderBy(x => x.Mth)
            .ToArray();

        // Rows are the weekdays present, ordered by DayOfWeek value, so Sunday comes first.
        var rows = dates.GroupBy(x => x.DayOfWeek)
            .Select(x => new { Dow = x.Key, Label = $"{x.Min():ddd}" })
            .OrderBy(x => (int)x.Dow)
            .ToArray();

        var values = new List<List<decimal?>>();
        foreach (var dow in rows)
        {
            var row = new List<decimal?>();
            foreach (var mth in columns)
            {
                // Each cell averages Export over the actual reads for that month and weekday;
                // placeholders are not included. A cell with no matching reads gets null from the
                // nullable Average and shows as a blank cell.
                row.Add(data.Where(x => x.ReadDate.Month == mth.Mth && x.ReadDate.DayOfWeek == dow.Dow).Average(x => (decimal?)x.Export));
            }
            values.Add(row);
        }

        _chartHeatMapData = new List<ITrace>();

        // Z is one list per weekday row, each with one value per month column, in the same order
        // as the X and Y labels.
        var heatMap = new Plotly.Blazor.Traces.HeatMap()
        {
            X = columns.Select(x => x.Label).Cast<object>().ToList(),
            Y = rows.Select(y => y.Label).Cast<object>().ToList(),
            Z = values.Cast<object>().ToList()
        };

        _chartHeatMapData.Add(heatMap);

        #endregion

    }

    #endregion

    #region Charts

    /// <summary>
    /// Each chart has its own config, layout and trace list. Scroll zoom is enabled on all four
    /// charts.
    /// </summary>
    readonly private Config _chartConsumptionConfig = new Config { ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.True };
    readonly private Plotly.Blazor.Layout _chartConsumptionLayout = new Plotly.Blazor.Layout();
    IList<ITrace> _chartConsumptionData = new List<ITrace>();

    readonly private Config _chartGenerationConfig = new Config { ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.True };
    readonly private Plotly.Blazor.Layout _chartGenerationLayout = new Plotly.Blazor.Layout();
    IList<ITrace> _chartGenerationData = new List<ITrace>();

    readonly private Config _chartDemandConfig = new Config { ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.True };
    readonly private Plotly.Blazor.Layout _chartDemandLayout = new Plotly.Blazor.Layout();
    IList<ITrace> _chartDemandData = new List<ITrace>();

    /// <summary>
    /// These chart references start null; OnSecuredAccessAsync checks the consumption one before
    /// calling React.
    /// </summary>
    private PlotlyChart _chartConsumption = default!;
    private PlotlyChart _chartGeneration = default!;
    private PlotlyChart _chartDemand = default!;
    private Config _chartHeatMapConfig = new Config { ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.True };
    private Plotly.Blazor.Layout _chartHeatMapLayout = new Plotly.Blazor.Layout();
    private IList<ITrace> _chartHeatMapData = new List<ITrace>();
    private PlotlyChart _chartHeatMap = default!;

    #endregion


    /// <summary>
    /// _timeInMs, _reads and _data are set by OnSecuredAccessAsync and shown by Title and SubTitle.
    /// </summary>
    private long _timeInMs;
    private int _reads;
    private DailyMeterReadData _data = default!;



}
