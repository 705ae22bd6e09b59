/*
 * Displays an account's daily meter reads as four Plotly charts and a calendar-style data quality
 * grid, each in its own tab below a date range picker. OnParametersSetAsync fetches the
 * "RawDailyData" model for AccountNumber and times the call. It then hands the model to DrawGraph,
 * which fills the shared _categories list with one entry per calendar day and rebuilds every
 * chart's traces and layout. BuildRenderTree reads those fields: AddChartTab passes each chart's
 * config, layout and traces to a PlotlyChart and captures the chart instance, and the quality tab
 * draws from _categories. Chart instances exist only after a first render, so later loads push new
 * traces into them through React.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using System.Diagnostics;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Pages.Accounts.DataContent;

[Authorize]
public class DailyMeterDataDemo : ComponentBase
{
    #region Parameters & Services

    [Parameter] public required string OrgCode { get; set; }

    [Parameter] public required string AccountNumber { get; set; }

    [Parameter] public required string Command { get; set; }

    /// <summary>
    /// Supplies the Api that OnParametersSetAsync reads the daily data from. An ancestor must
    /// cascade it, since it is dereferenced without a null check.
    /// </summary>
    [CascadingParameter] public required OrgService OrgService { get; set; }

    [Inject] private Blazored.LocalStorage.ILocalStorageService localStorage { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    #endregion

    #region vars

    List<BreadcrumbItem> Breadcrumbs { get; set; } = new List<BreadcrumbItem>();

    /// <summary>
    /// Shows the date range only after a load has finished. _data is null before the first fetch
    /// and holds the previous account's data while a new fetch runs.
    /// </summary>
    private string Title()
    {
        if (_dataInProgress || _data == null)
        {
            return "Account " + AccountNumber + " Daily Summary";
        }
        return $"Account {AccountNumber} Daily Summary - {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}";
    }

    private long _timeInMs;
    /// <summary>
    /// Starts true so the subtitle reads as loading before the first fetch completes, and
    /// OnParametersSetAsync sets it back to true on every parameter change.
    /// </summary>
    private bool _dataInProgress = true;
    private int _reads;

    private string SubTitle()
    {
        if (_dataInProgress)
        {
            return "loading....";
        }
        return $"Loaded {_reads} reads in {_timeInMs}ms";
    }

    private DailyMeterReadData _data;

    /// <summary>
    /// Holds one (day, value) pair per calendar day from FromDate to ToDate, with a placeholder
    /// value for days without a read. DrawGraph rebuilds it and the Data Quality tab draws it.
    /// </summary>
    private readonly List<(DateTime, DailyMeterReadData.DailyValue)> _categories = new();

    /// <summary>
    /// Day 31's cell starts at 30 * 20 + 82 = 682px and ends at 702px, so the legend sits 20px to
    /// the right of the grid.
    /// </summary>
    private const int LegendLeft = 722;

    /// <summary>
    /// Lists the legend entries in the same order and colours as the quality thresholds in
    /// BuildRenderTree; keep both in step when changing either.
    /// </summary>
    private static readonly (string Colour, string Label)[] QualityLegend =
    {
        ("#006d2c", "Actual"),
        ("#2ca25f", "Market Final"),
        ("#66c2a4", "Market Substituted"),
        ("#b2e2e2", "Market Estimated"),
        ("#edf8fb", "Internal Estimate"),
        ("#ffffff", "Missing"),
    };

    #endregion

    #region rendering

    /// <summary>
    /// Sequence numbers are fixed literals. The chart tabs use bases 100 to 400 plus offsets up to
    /// +8, and the quality tab uses 500 to 538, so the ranges never overlap. Inside loops the same
    /// number repeats on every iteration because it marks one position in the source.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "xs", "12");
        builder.AddComponentParameter(2, "md", "12");
        builder.AddComponentParameter(3, "lg", "6");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudDateRangePicker>(5);
            grid.AddComponentParameter(6, "Margin", MudBlazor.Margin.Dense);
            grid.AddComponentParameter(7, "Label", "Date range");
            grid.AddComponentParameter(8, "Variant", MudBlazor.Variant.Outlined);
            grid.AddComponentParameter(9, "AnchorOrigin", MudBlazor.Origin.BottomLeft);
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<AlsalioTabSet>(10);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(tabs =>
        {
            // Each chart gets its trace list through a lambda, so the field is read at render
            // time. It also gets a setter, so the rendered PlotlyChart is stored for later React
            // calls.
            AddChartTab(tabs, 100, "Consumption", _chartConsumptionConfig, _chartConsumptionLayout, () => _chartConsumptionData, chart => _chartConsumption = chart);
            AddChartTab(tabs, 200, "Generation", _chartGenerationConfig, _chartGenerationLayout, () => _chartGenerationData, chart => _chartGeneration = chart);
            AddChartTab(tabs, 300, "Demand", _chartDemandConfig, _chartDemandLayout, () => _chartDemandData, chart => _chartDemand = chart);
            AddChartTab(tabs, 400, "HeatMap", _chartHeatMapConfig, _chartHeatMapLayout, () => _chartHeatMapData, chart => _chartHeatMap = chart);

            tabs.OpenComponent<AlsalioTab>(500);
            tabs.AddComponentParameter(501, "Title", "Data Quality");
            tabs.AddAttribute(502, "ChildContent", (RenderFragment)(tab =>
            {
                // The grid is drawn only after a load has returned at least one value; a null or
                // empty Values leaves the tab blank.
                if (_data?.Values?.Count > 0)
                {
                    // Top of the first month row. The 20px leaves room for the day headings at top
                    // 0, and each month row moves it down another 20px.
                    int yOffset = 20;
                    tab.OpenComponent<MudContainer>(503);
                    tab.AddAttribute(504, "ChildContent", (RenderFragment)(container =>
                    {
                        container.OpenElement(505, "div");
                        container.AddAttribute(506, "style", "position:relative; margin-left:10px; margin-top:20px; ");

                        // day of month headings
                        for (int day = 1; day <= 31; day++)
                        {
                            // Uses the same column formula as the day cells: day 1 sits at 82px,
                            // just past the 80px month label column, and day 31 sits at 682px.
                            int left = (day - 1) * 20 + 82;
                            container.OpenElement(507, "div");
                            container.AddAttribute(508, "style", "position:absolute;left:" + left + "px;border:0px solid lightgray;width:20px; height:20px;top:0px;box-sizing:border-box; margin:0px; font-size:small; text-align:center");
                            container.AddContent(509, day);
                            container.CloseElement();
                        }

                        // legend
                        int legendTop = 20;
                        // Legend squares stack 20px apart, starting level with the first month
                        // row.
                        foreach (var (colour, label) in QualityLegend)
                        {
                            container.OpenElement(510, "div");
                            container.AddAttribute(511, "style", "position:absolute; left:" + LegendLeft + "px; top:" + legendTop + "px; border:2px solid lightgray; background-color:" + colour + "; width:16px; height:16px; box-sizing:border-box; margin:0px;");
                            // The label goes in as raw markup; the labels come from the constant
                            // QualityLegend table.
                            container.AddMarkupContent(512, "<div style=\"position:relative;top:-2px;left:18px;width:100px;font-size:x-small\">" + label + "</div>");
                            container.CloseElement();
                            legendTop += 20;
                        }

                        // one row per month, one cell per day
                        foreach (var month in _categories.GroupBy(x => new DateTime(x.Item1.Year, x.Item1.Month, 1)).OrderBy(x => x.Key))
                        {
                            // Grouping _categories by the first day of each month keeps the same
                            // month of different years apart and lists months in date order. Each
                            // group gets a right-aligned "MMM yyyy" label in the left column.
                            container.OpenElement(513, "div");
                            container.AddAttribute(514, "style", "position:absolute;left:0;top:" + yOffset + "px;width:80px; padding-right:5px; font-size:x-small; text-align:right; ");
                            container.AddContent(515, month.Key.ToString("MMM yyyy"));
                            container.CloseElement();

                            // _categories holds one entry per date, so each day group has exactly
                            // one item and First() takes that day's value.
                            foreach (var day in month.GroupBy(x => x.Item1.Day).OrderBy(x => x.Key))
                            {
                                DailyMeterReadData.DailyValue value = day.First().Item2;
                                int left = (day.Key - 1) * 20 + 82;
                                int quality = value.ReadQuality;
                                // The first threshold the quality fits picks the colour. Quality
                                // 150 fails <= 0, <= 10 and <= 100, then matches <= 200 and is
                                // drawn as Market Estimated (#b2e2e2). The placeholder quality of
                                // 1000 falls through to white.
                                string colour = quality <= 0 ? "#006d2c"
                                    : quality <= 10 ? "#2ca25f"
                                    : quality <= 100 ? "#66c2a4"
                                    : quality <= 200 ? "#b2e2e2"
                                    : quality <= 210 ? "#edf8fb"
                                    : "#ffffff";
                                // Tooltip text uses the same thresholds, but names the top bucket
                                // "Missing or In Error" rather than the legend's "Missing".
                                string text = quality <= 0 ? "Actual"
                                    : quality <= 10 ? "Market Final"
                                    : quality <= 100 ? "Market Substituted"
                                    : quality <= 200 ? "Market Estimated"
                                    : quality <= 210 ? "Internal Estimate"
                                    : "Missing or In Error";
                                // The wrapper is positioned at the day's column and the month's
                                // row, while the visible square inside it is 16px with a lightgray
                                // border.
                                string style = $"position:absolute;left:{left}px;top:{yOffset}px; height:100px; width:220px;";
                                string cellStyle = "border:2px solid lightgray;   background-color:" + colour + "; width:16px; height:16px; box-sizing:border-box; margin:0px;";

                                container.OpenComponent<MudElement>(516);
                                container.AddComponentParameter(517, "HtmlTag", "Div");
                                container.AddComponentParameter(518, "Style", style);
                                container.AddAttribute(519, "ChildContent", (RenderFragment)(element =>
                                {
                                    // The tooltip opens to the right of the square after 100ms. It
                                    // shows the read date, the quality text and two kWh figures.
                                    element.OpenComponent<MudTooltip>(520);
                                    element.AddComponentParameter(521, "style", style);
                                    element.AddComponentParameter(522, "Arrow", true);
                                    element.AddComponentParameter(523, "Placement", MudBlazor.Placement.End);
                                    element.AddComponentParameter(524, "Color", MudBlazor.Color.Primary);
                                    element.AddComponentParameter(525, "Delay", 100d);
                                    element.AddAttribute(526, "ChildContent", (RenderFragment)(cell =>
                                    {
                                        cell.OpenComponent<MudElement>(527);
                                        cell.AddComponentParameter(528, "HtmlTag", "Div");
                                        cell.AddComponentParameter(529, "Style", cellStyle);
                                        cell.CloseComponent();
                                    }));
                                    element.AddAttribute(530, "TooltipContent", (RenderFragment)(tip =>
                                    {
                                        tip.OpenElement(531, "h5");
                                        tip.AddContent(532, $"{value.ReadDate:dd-MMM-yyyy}");
                                        tip.CloseElement();
                                        tip.OpenElement(533, "h5");
                                        tip.AddContent(534, text);
                                        tip.CloseElement();
                                        tip.OpenElement(535, "h5");
                                        // The Consumption line shows Export and the Generation
                                        // line shows Import. "#,##0" rounds to whole numbers with
                                        // thousands separators, so 12345.6 shows as 12,346.
                                        tip.AddContent(536, $"Consumption:{value.Export:#,##0} kWh");
                                        tip.CloseElement();
                                        tip.OpenElement(537, "h5");
                                        tip.AddContent(538, $"Generation:{value.Import:#,##0} kWh");
                                        tip.CloseElement();
                                    }));
                                    element.CloseComponent();
                                }));
                                container.CloseComponent();
                            }

                            // Moves down one row after each month, whatever number of days the
                            // month contained.
                            yOffset += 20;
                        }

                        container.CloseElement();
                    }));
                    tab.CloseComponent();
                }
            }));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one tab whose PlotlyChart uses sequence numbers from sequence to sequence + 8, so
    /// callers must space their bases at least 9 apart. The data function is called during
    /// rendering to read the current trace list. capture stores the chart instance so
    /// OnParametersSetAsync can later call React on it.
    /// </summary>
    private void AddChartTab(RenderTreeBuilder builder, int sequence, string title, Config config, Layout layout, Func<IList<ITrace>> data, Action<PlotlyChart> capture)
    {
        builder.OpenComponent<AlsalioTab>(sequence);
        builder.AddComponentParameter(sequence + 1, "Title", title);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(tab =>
        {
            // The chart is rendered only after a load has returned values, so capture first runs
            // on the render after data arrives.
            if (_data?.Values?.Count > 0)
            {
                tab.OpenComponent<PlotlyChart>(sequence + 3);
                tab.AddComponentParameter(sequence + 4, "style", "width:100%;height:500px");
                tab.AddComponentParameter(sequence + 5, "Config", config);
                tab.AddComponentParameter(sequence + 6, "Layout", layout);
                tab.AddComponentParameter(sequence + 7, "Data", data());
                tab.AddComponentReferenceCapture(sequence + 8, value => capture((PlotlyChart)value));
                tab.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    #endregion

    #region event handlers and Initialization

    /// <summary>
    /// Runs on every parameter change: it marks loading, fetches and times the account's daily
    /// model, rebuilds the chart data, then refreshes any charts already on screen.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        _dataInProgress = true;

        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        // Execute is called with an empty dictionary, so the service decides the date range. A
        // model of another type makes the cast below throw, and a null model leaves _data null, so
        // the Values access then throws.
        BaseDashboardModel model =
            await OrgService.Api.Account[AccountNumber].Data["RawDailyData"].Execute(new Dictionary<string, string>());


        _data = (DailyMeterReadData)model;

        stopwatch.Stop();

        _dataInProgress = false;

        // The elapsed time covers only the API call and the cast.
        _timeInMs = stopwatch.ElapsedMilliseconds;

        _reads = _data.Values.Count();

        // When there are no reads, DrawGraph is skipped and the chart fields keep whatever traces
        // and layouts they last held.
        if (_reads > 0)
        {
            DrawGraph(_data);
        }

        // Each chart is given its new data and refreshed explicitly. A chart is null until the
        // first render has captured it.
        foreach (var (chart, data) in new[] { (_chartConsumption, _chartConsumptionData), (_chartGeneration, _chartGenerationData),
                     (_chartDemand, _chartDemandData), (_chartHeatMap, _chartHeatMapData) })
        {
            // A chart is only null here on the load before its first render, and that render
            // passes the new traces through the Data parameter instead.
            if (chart != null)
            {
                chart.Data = data;
                await chart.React();
            }
        }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Scroll-wheel zoom is enabled on the cartesian axes; the other three charts use the same
    /// setting.
    /// </summary>
    readonly Config _chartConsumptionConfig = new()
    {
        ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.Cartesian
    };

    /// <summary>
    /// DrawGraph changes these Layout objects in place instead of replacing them, so the instances
    /// already passed to the charts see the changes.
    /// </summary>
    readonly Layout _chartConsumptionLayout = new Layout();
    IList<ITrace> _chartConsumptionData = new List<ITrace>();

    readonly Config _chartGenerationConfig = new()
    {
        ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.Cartesian
    };

    readonly Layout _chartGenerationLayout = new Layout();
    IList<ITrace> _chartGenerationData = new List<ITrace>();


    readonly Config _chartDemandConfig = new()
    {
        ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.Cartesian
    };

    readonly Layout _chartDemandLayout = new Layout();
    IList<ITrace> _chartDemandData = new List<ITrace>();


    private PlotlyChart _chartConsumption;
    private PlotlyChart _chartGeneration;
    private PlotlyChart _chartDemand;

    Config _chartHeatMapConfig = new()
    {
        ScrollZoom = Plotly.Blazor.ConfigLib.ScrollZoomFlag.Cartesian
    };

    Layout _chartHeatMapLayout = new Layout();
    IList<ITrace> _chartHeatMapData = new List<ITrace>();


    private PlotlyChart _chartHeatMap;

    /// <summary>
    /// Builds the consumption, generation and demand traces in one pass over the calendar days,
    /// then computes the heat map from the raw values.
    /// </summary>
    private void DrawGraph(DailyMeterReadData rawData)
    {
        // peakOffset is the top margin of the consumption and generation charts, genWidth is the
        // generation bar gap, demWidth is the demand line width, and dataHeight is the demand
        // chart's top margin.
        int peakOffset = 10;
        int genWidth = 2;
        int demWidth = 4;

        int dataHeight = 30;

        List<DateTime> cols = new List<DateTime>();
        List<decimal> consPeak = new List<decimal>();
        List<decimal> consOffPeak = new List<decimal>();
        List<decimal> consShoulder = new List<decimal>();
        List<decimal> genTotal = new List<decimal>();
        List<decimal> demKw = new List<decimal>();
        List<decimal> demKva = new List<decimal>();
        List<decimal> demPf = new List<decimal>();

        // Cleared first so that a reload replaces the quality grid's days instead of adding to
        // them.
        _categories.Clear();

        // convert the raw data into category data
        DateTime st = rawData.FromDate.Date;
        // Both ends lose their time of day and the loop includes both. A FromDate on the 1st and a
        // ToDate on the 3rd give three columns.
        DateTime et = rawData.ToDate.Date;

        var values = rawData.Values;
        for (DateTime d = st; d <= et; d = d.AddDays(1))
        {
            cols.Add(d);
            // Matches on exact DateTime equality, so a read whose ReadDate has a time of day is
            // not found and its day counts as missing. With duplicate dates the first read wins.
            // Every day scans the whole list, so the cost grows with days × values.
            var rec = values.Where(x => x.ReadDate == d).FirstOrDefault();
            if (rec == null)
            {
                // The placeholder's quality of 1000 is above every threshold, so the quality grid
                // shows the day as Missing. Its other fields keep whatever the DailyValue
                // constructor gives them.
                rec = new DailyMeterReadData.DailyValue()
                {
                    ReadDate = d,
                    ReadQuality = 1000,
                    DataVersion = -1,
                    SiteCode = "Missing",
                };
            }

            _categories.Add((d, rec));

            consPeak.Add(rec.Peak);
            consOffPeak.Add(rec.OffPeak);
            consShoulder.Add(rec.Shoulder);
            genTotal.Add(rec.Import);

            decimal kw = rec.MaxKw;
            decimal kva = rec.MaxKVA;

            demKw.Add(kw);
            demKva.Add(kva);
            // Power factor is kW / kVA rounded to two places, so 45 / 50 gives 0.90. A kVA of zero
            // or less yields 0 and avoids dividing by zero.
            demPf.Add(kva > 0 ? Math.Round(kw / kva, 2) : 0);
        }


        List<ITrace> traces = new List<ITrace>();

        Plotly.Blazor.Traces.Bar c1 = new();

        traces.Add(c1);

        // The x values are formatted date strings, so the axis treats each day as a category.
        // Every trace builds the same labels so their columns line up.
        c1.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c1.Y = (from x in consPeak select (object)x).ToList();
        c1.Name = "Peak";
        c1.Marker = new();
        c1.Marker.Color = "#2b8cbe";
        c1.Marker.Line = new();
        c1.Marker.Line.Width = 0;

        Plotly.Blazor.Traces.Bar c2 = new();

        traces.Add(c2);

        c2.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c2.Y = (from x in consShoulder select (object)x).ToList();
        c2.Name = "Shoulder";
        c2.Marker = new();
        c2.Marker.Color = "#a6bddb";
        c2.Marker.Line = new();
        c2.Marker.Line.Width = 0;

        Plotly.Blazor.Traces.Bar c3 = new();

        traces.Add(c3);

        c3.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c3.Y = (from x in consOffPeak select (object)x).ToList();
        c3.Name = "OffPeak";
        c3.Marker = new();
        c3.Marker.Color = "#ece7f2";
        c3.Marker.Line = new();
        c3.Marker.Line.Width = 0;

        // Grouped mode with a zero gap puts the Peak, Shoulder and OffPeak bars side by side,
        // touching, for each day. The y axis is never allowed below zero.
        _chartConsumptionLayout.BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Group;
        _chartConsumptionLayout.BarGap = 0;
        _chartConsumptionLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>() { new Plotly.Blazor.LayoutLib.YAxis() { MinAllowed = 0, } };
        _chartConsumptionLayout.Margin = new Plotly.Blazor.LayoutLib.Margin() { T = peakOffset };

        _chartConsumptionData = traces;

        List<ITrace> traces2 = new List<ITrace>();

        Plotly.Blazor.Traces.Bar c2_1 = new();

        traces2.Add(c2_1);

        c2_1.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c2_1.Y = (from x in genTotal select (object)x).ToList();
        c2_1.Name = "Generation";
        c2_1.Marker = new();
        c2_1.Marker.Color = "#2b8cbe";
        c2_1.Marker.Line = new();
        c2_1.Marker.Line.Width = 0;

        _chartGenerationLayout.BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Group;
        // The generation chart has a single trace, so its BarGap is set to genWidth.
        _chartGenerationLayout.BarGap = genWidth;
        _chartGenerationLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>() { new Plotly.Blazor.LayoutLib.YAxis() { MinAllowed = 0, } };
        _chartGenerationLayout.Margin = new Plotly.Blazor.LayoutLib.Margin() { T = peakOffset };

        _chartGenerationData = traces2;


        // chart 3


        List<ITrace> traces3 = new List<ITrace>();

        Plotly.Blazor.Traces.Scatter c3_1 = new();

        traces3.Add(c3_1);

        c3_1.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c3_1.Y = (from x in demKw select (object)x).ToList();
        c3_1.Name = "kW Demand";
        c3_1.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        c3_1.Marker = new();
        c3_1.Marker.Color = "#2b8cbe";
        c3_1.Marker.Line = new();
        c3_1.Marker.Line.Width = demWidth;
        // kW and kVA share the left axis "y", while power factor is plotted on "y2".
        c3_1.YAxis = "y";

        Plotly.Blazor.Traces.Scatter c3_2 = new();

        traces3.Add(c3_2);

        c3_2.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c3_2.Y = (from x in demKva select (object)x).ToList();
        c3_2.Name = "kVA Demand";
        c3_2.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        c3_2.Marker = new();
        c3_2.Marker.Color = "#ece7f2";
        c3_2.Marker.Line = new();
        c3_2.Marker.Line.Width = demWidth;
        c3_2.YAxis = "y";

        Plotly.Blazor.Traces.Scatter c3_3 = new();

        traces3.Add(c3_3);

        c3_3.X = (from x in cols select x.ToString("d-MMM-yy")).ToList<object>();
        c3_3.Y = (from x in demPf select (object)x).ToList();
        c3_3.Name = "Power Factor";
        c3_3.Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
        c3_3.Marker = new();
        c3_3.Marker.Color = "#FF0000";
        c3_3.Marker.Line = new();
        c3_3.Marker.Line.Width = demWidth;
        c3_3.YAxis = "y2";

        // The first axis maps to "y" on the left. The second maps to "y2", overlays the first on
        // the right, is limited to 0 to 1 and uses percent ticks.
        _chartDemandLayout.YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>()
            {
                new Plotly.Blazor.LayoutLib.YAxis()
                {
                    MinAllowed = 0,
                    Title = new(){ Text = "Max demand in Kw KVA" },
                    Side = Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Left
                },
                new Plotly.Blazor.LayoutLib.YAxis()
                {

                    Title = new(){ Text = "Power Factor" },
                    Side = Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Right,
                    TickFormat="1%",
                    MaxAllowed=1,
                    MinAllowed=0,
                    Overlaying="y"
                }
            };


        // The demand chart gets a larger top margin than the other two charts.
        _chartDemandLayout.Margin = new Plotly.Blazor.LayoutLib.Margin() { T = dataHeight };

        _chartDemandData = traces3;


        // HEAT MAP

        // get the months
        var mths = (from x in cols group x by x.Month into gr
         orderby gr.Key
         select new { Mth = gr.Key, @from= gr.Min(), to=gr.Max(), Label = $"{gr.Min():MMM}" }).ToArray();

        // days of the week
        var dows = (from x in cols group x by x.DayOfWeek into gr
                    orderby (int)gr.Key
                    select new { Dow = gr.Key, Label = $"{gr.Min():ddd}" }).ToArray();

        // Heat map rows follow dows ordered by DayOfWeek value, Sunday first, and columns follow
        // mths ordered by month number. mths groups by month alone, so the same month in two years
        // shares one column, and the columns run January to December whatever the range's order. A
        // weekday or month appears only if the range covers it.
        List<List<decimal>> data = new();

        foreach(var dow in dows)
        {
            List<decimal> vals = new();
            foreach (var mth in mths)
            {
                // Averages Export over the raw reads in that month and weekday; two Mondays with
                // 10 and 20 give 15. Placeholder days are not in values, values is not limited to
                // FromDate–ToDate, and DefaultIfEmpty makes a cell with no reads 0 instead of
                // throwing.
                decimal v = values.Where(x => x.ReadDate.Month == mth.Mth && x.ReadDate.DayOfWeek == dow.Dow).Select(x => x.Export).DefaultIfEmpty(0).Average();
                vals.Add(v);
            }

            data.Add(vals);
        }

        // A new list replaces the old one, so the refresh loop in OnParametersSetAsync passes a
        // fresh reference to the chart.
        _chartHeatMapData = new List<ITrace>();

        // Z holds one row per dows entry, each with one value per mths entry, matching the order
        // of Y and X.
        var heatMap = new Plotly.Blazor.Traces.HeatMap
        {
            X = (from x in mths select x.Label).Cast<object>().ToList(),
            Y = (from y in dows select y.Label).Cast<object>().ToList(),
            Z = data.Cast<object>().ToList()
        };

        _chartHeatMapData.Add(heatMap);

    }

    #endregion
}
