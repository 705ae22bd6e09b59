/*
 * Renders a secured page of meter-read charts for one account. Once the access-check component
 * reports completion, the handler fetches the raw reads through the org service and stores them in
 * _data. It then calls six builders, which fill the per-chart Layout and trace fields that the
 * render tree passes to each chart. Each builder projects the reads into a nested TimeSeries: a
 * grid of fixed-width buckets over whole days, from the first date through the last, with each
 * read's value added into every bucket its interval covers. The tabs show charts only once _data
 * holds values, so the builders must finish before the re-render that follows the handler. A
 * separate path serializes the data to JSON, gzips and Base64-encodes it, and times a write to and
 * read from browser local storage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Pages.Accounts.DataPages;

/// <summary>
/// Page component reached at a route carrying the org code, the account number and an optional
/// trailing Command segment. Each route value binds to the parameter of the same name through
/// nameof, and the Authorize attribute requires an authorized user before the page is shown.
/// </summary>
[Microsoft.AspNetCore.Authorization.Authorize]
[Microsoft.AspNetCore.Components.Route($"/Org/{{{nameof(OrgCode)}}}/Account/{{{nameof(AccountNumber)}}}/Data/MeterData/{{{nameof(Command)}?}}")]
public class MeterData : Microsoft.AspNetCore.Components.ComponentBase
{
    [Microsoft.AspNetCore.Components.Parameter]
    public required string OrgCode { get; set; }

    [Microsoft.AspNetCore.Components.Parameter]
    public required string AccountNumber { get; set; }


    /// <summary>
    /// Bound from the optional last route segment, so it is null when the URL ends at MeterData.
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter]
    public required string Command { get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private ILocalStorageService localStorage { get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private NavigationManager NavManager { get; set; }

    /// <summary>
    /// Rebuilt in OnParametersSet and passed to the breadcrumb component on each render.
    /// </summary>
    private List<MudBlazor.BreadcrumbItem> Breadcrumbs { get; set; }

    /// <summary>
    /// The date range appears only after a load has finished and _data is set. While loading, or
    /// before the first load, the title shows the account alone.
    /// </summary>
    string Title()
    {
        return (_dataInProgress || this._data == null) ? $"Account {AccountNumber} meter data detail" : $"Account {AccountNumber} meter data detail - {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}";
    }

    /// <summary>
    /// Before the secured callback runs, _dataInProgress is false and both counters are zero, so
    /// this reads "Loaded 0 reads in 0ms" until loading begins.
    /// </summary>
    string SubTitle()
    {
        return _dataInProgress ? $"loading...." : $"Loaded {_reads} reads in {_timeInMs}ms"; ;
    }


    /// <summary>
    /// True from the start of OnSecuredAccessAsync until the fetch returns; Title and SubTitle read
    /// it on each render.
    /// </summary>
    bool _dataInProgress = false;
    /// <summary>
    /// Duration in milliseconds of the API call and cast only, not of chart building.
    /// </summary>
    long _timeInMs = 0;
    /// <summary>
    /// Number of reads in the last fetch, shown in the subtitle.
    /// </summary>
    int _reads = 0;
    /// <summary>
    /// Set by SaveToLocal and LoadFromLocal to the time each local storage operation took.
    /// </summary>
    long _timeToSave;
    long _timeToGetLocalStorage;

    /// <summary>
    /// Stays null until the fetch completes. Every chart builder returns early while it is null,
    /// and each tab checks its Values count before rendering a chart.
    /// </summary>
    private RawMeterReadData _data;
    /// <summary>
    /// Each chart uses four fields: the component reference captured at render, plus the Config,
    /// Layout and trace list passed as parameters. The builders replace the trace lists and set
    /// Layout properties; none of them assigns a Config field.
    /// </summary>
    private PlotlyChart _chartConsumption;
    private Config _chartConsumptionConfig;
    private Layout _chartConsumptionLayout;
    private IList<ITrace> _chartConsumptionData;
    private PlotlyChart _chartProfile;
    private Config _chartProfileConfig;
    private Layout _chartProfileLayout;
    private IList<ITrace> _chartProfileData;
    private PlotlyChart _chartGeneration;
    private Config _chartGenerationConfig;
    private Layout _chartGenerationLayout;
    private IList<ITrace> _chartGenerationData;
    private PlotlyChart _chartDemand;
    private Config _chartDemandConfig;
    private Layout _chartDemandLayout;
    private IList<ITrace> _chartDemandData;
    private PlotlyChart _chartHeatMap;
    private Config _chartHeatMapConfig;
    private Layout _chartHeatMapLayout;
    private IList<ITrace> _chartHeatMapData;
    private PlotlyChart _chart3D;
    private Config _chart3DConfig;
    private Layout _chart3DLayout;
    private IList<ITrace> _chart3DData;

    /// <summary>
    /// The integer sequence numbers mark each frame's position for the renderer's diff. They must
    /// stay the same between renders and increase within each fragment, so a new frame needs a
    /// number of its own that fits the existing ones. Everything sits inside AlsalioSecurePage,
    /// which receives the org, the resource path and the Read permission.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/account");
        builder.AddComponentParameter(3, "Permission", BraroLio.Portal.Model.Permission.Read);
        // OnCompleted receives an OrgService. Because the callback is created with this component
        // as its receiver, the framework re-renders this page when the handler's task completes,
        // and that is when the charts first appear.
        builder.AddComponentParameter(4, "OnCompleted", EventCallback.Factory.Create<OrgService>(this, OnSecuredAccessAsync));
        // The content is a fragment, so it is rebuilt on every render of this component and sees
        // the current values of the chart fields.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(pageBuilder =>
        {
            pageBuilder.OpenComponent<AlsalioContainer>(6);
            pageBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                containerBuilder.OpenComponent<AlsalioBreadCrumb>(8);
                containerBuilder.AddComponentParameter(9, "Breadcrumbs", Breadcrumbs);
                containerBuilder.CloseComponent();
                containerBuilder.AddMarkupContent(10, "\r\n         ");
                containerBuilder.OpenComponent<AlsalioPageTitle>(11);
                containerBuilder.AddComponentParameter(12, "Title", Title());
                containerBuilder.AddComponentParameter(13, "SubTitle", SubTitle());
                containerBuilder.CloseComponent();
                containerBuilder.AddMarkupContent(14, "\r\n        \r\n        \r\n      \r\n        ");
                containerBuilder.OpenComponent<AlsalioTabSet>(15);
                containerBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(tabSetBuilder =>
                {
                    tabSetBuilder.OpenComponent<AlsalioTab>(17);
                    tabSetBuilder.AddComponentParameter(18, "Title", "Consumption");
                    tabSetBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        // The null-conditional chain yields null when _data or its Values is null,
                        // and null > 0 is false. No chart is opened until reads exist, and an
                        // empty list hides the charts as well.
                        if (_data?.Values?.Count > 0)
                        {
                            tabBuilder.OpenComponent<PlotlyChart>(20);
                            tabBuilder.AddComponentParameter(21, "style", "width:100%;height:500px");
                            tabBuilder.AddComponentParameter(22, "Config", _chartConsumptionConfig);
                            tabBuilder.AddComponentParameter(23, "Layout", _chartConsumptionLayout);
                            tabBuilder.AddComponentParameter(24, "Data", _chartConsumptionData);
                            // Stores the rendered chart instance in _chartConsumption; the field
                            // stays null until this frame has rendered once.
                            tabBuilder.AddComponentReferenceCapture(25, value => _chartConsumption = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                            tabBuilder.OpenComponent<PlotlyChart>(26);
                            tabBuilder.AddComponentParameter(27, "style", "width:100%;height:500px");
                            tabBuilder.AddComponentParameter(28, "Config", _chartProfileConfig);
                            tabBuilder.AddComponentParameter(29, "Layout", _chartProfileLayout);
                            tabBuilder.AddComponentParameter(30, "Data", _chartProfileData);
                            tabBuilder.AddComponentReferenceCapture(31, value => _chartProfile = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                        }
                    }));
                    tabSetBuilder.CloseComponent();
                    tabSetBuilder.AddMarkupContent(32, "\r\n            ");
                    tabSetBuilder.OpenComponent<AlsalioTab>(33);
                    tabSetBuilder.AddComponentParameter(34, "Title", "Generation");
                    tabSetBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        if (_data?.Values?.Count > 0)
                        {
                            tabBuilder.OpenComponent<PlotlyChart>(36);
                            tabBuilder.AddComponentParameter(37, "style", "width:100%;height:500px");
                            tabBuilder.AddComponentParameter(38, "Config", _chartGenerationConfig);
                            tabBuilder.AddComponentParameter(39, "Layout", _chartGenerationLayout);
                            tabBuilder.AddComponentParameter(40, "Data", _chartGenerationData);
                            tabBuilder.AddComponentReferenceCapture(41, value => _chartGeneration = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                        }
                    }));
                    tabSetBuilder.CloseComponent();
                    tabSetBuilder.AddMarkupContent(42, "\r\n\r\n            ");
                    tabSetBuilder.OpenComponent<AlsalioTab>(43);
                    tabSetBuilder.AddComponentParameter(44, "Title", "Demand");
                    tabSetBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        if (_data?.Values?.Count > 0)
                        {
                            tabBuilder.OpenComponent<PlotlyChart>(46);
                            tabBuilder.AddComponentParameter(47, "style", "width:100%;height:500px");
                            tabBuilder.AddComponentParameter(48, "Config", _chartDemandConfig);
                            tabBuilder.AddComponentParameter(49, "Layout", _chartDemandLayout);
                            tabBuilder.AddComponentParameter(50, "Data", _chartDemandData);
                            tabBuilder.AddComponentReferenceCapture(51, value => _chartDemand = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                        }
                    }));
                    tabSetBuilder.CloseComponent();
                    tabSetBuilder.AddMarkupContent(52, "\r\n            ");
                    tabSetBuilder.OpenComponent<AlsalioTab>(53);
                    tabSetBuilder.AddComponentParameter(54, "Title", "HeatMap");
                    tabSetBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        if (_data?.Values?.Count > 0)
                        {
                            tabBuilder.OpenComponent<PlotlyChart>(56);
                            tabBuilder.AddComponentParameter(57, "style", "width:100%;height:500px");
                            tabBuilder.AddComponentParameter(58, "Config", _chartHeatMapConfig);
                            tabBuilder.AddComponentParameter(59, "Layout", _chartHeatMapLayout);
                            tabBuilder.AddComponentParameter(60, "Data", _chartHeatMapData);
                            tabBuilder.AddComponentReferenceCapture(61, value => _chartHeatMap = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                        }
                    }));
                    tabSetBuilder.CloseComponent();
                    tabSetBuilder.AddMarkupContent(62, "\r\n            ");
                    tabSetBuilder.OpenComponent<AlsalioTab>(63);
                    tabSetBuilder.AddComponentParameter(64, "Title", "3D");
                    tabSetBuilder.AddAttribute(65, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        if (_data?.Values?.Count > 0)
                        {
                            tabBuilder.OpenComponent<PlotlyChart>(66);
                            // Only the 3D surface is sized to 70vh instead of a fixed 500px
                            // height.
                            tabBuilder.AddComponentParameter(67, "style", "width:100%;height:70vh");
                            tabBuilder.AddComponentParameter(68, "Config", _chart3DConfig);
                            tabBuilder.AddComponentParameter(69, "Layout", _chart3DLayout);
                            tabBuilder.AddComponentParameter(70, "Data", _chart3DData);
                            tabBuilder.AddComponentReferenceCapture(71, value => _chart3D = (PlotlyChart)value);
                            tabBuilder.CloseComponent();
                        }
                    }));
                    tabSetBuilder.CloseComponent();
                }));
                containerBuilder.CloseComponent();
            }));
            pageBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter set, so the trail follows a new account number when the route
    /// changes. The last item passes true as its disabled flag, so the current page is not shown as
    /// a link.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        this.Breadcrumbs =
        [
            new MudBlazor.BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home")),
            new MudBlazor.BreadcrumbItem("Accounts", NavManager.GetOrgUrl("/Accounts")),
            new MudBlazor.BreadcrumbItem(AccountNumber??"",NavManager.GetOrgUrl("/Account/"+AccountNumber)),
            new MudBlazor.BreadcrumbItem("Meter Data",NavManager.GetOrgUrl("/Account/"+AccountNumber+"/Data/MeterData"),true)
        ];
    }

    /// <summary>
    /// Passed as OnCompleted to AlsalioSecurePage, so data is loaded only after that component
    /// completes for Read on /org/account. The loading flag is cleared before the charts are built,
    /// and the tabs render charts only when there are values.
    /// </summary>
    private async Task OnSecuredAccessAsync(OrgService orgService)
    {
        _dataInProgress = true;
        // Times only the fetch and cast that follow; the result goes into _timeInMs after the
        // stopwatch stops.
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        // Requests the account's RawDetailedData with an empty argument dictionary, then casts the
        // result to RawMeterReadData.
        var data = await orgService
            .Api
            .Account[AccountNumber]
            .Data["RawDetailedData"]
            .Execute(new Dictionary<string, string>());
        // The cast throws InvalidCastException if Execute returns another type. In that case the
        // loading flag is never cleared and no chart is built.
        _data = (RawMeterReadData)data;
        stopwatch.Stop();
        _dataInProgress = false;
        _timeInMs = stopwatch.ElapsedMilliseconds;
        _reads = _data.Values.Count;
        // Each line stamps the time to the millisecond, so the gap between consecutive lines in
        // the console is the time the builder between them took.
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph start");
        // Each builder makes its own TimeSeries from _data and writes only its own chart fields,
        // so the call order mainly affects the logged timings.
        DoConsumptionChart();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph consumption ");
        DoGenerationChart();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph generation ");
        DoDemandChart();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph demand ");
        DoHeatMap();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph heatmap ");
        Do3d();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph 3d ");
        DoProfileChart();
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph Profile ");

    }

    /// <summary>
    /// Builds stacked bars of positive consumption reads split by time-of-use code, in buckets of
    /// interval minutes (30 by default). Zero and negative consumption reads are left out here; the
    /// negative ones feed the generation chart instead.
    /// </summary>
    private void DoConsumptionChart(int interval = 30)
    {
        int margin = 10;
        if (_data == null)
        {
            return;
        }

        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        // Example: for data from 1 Mar to 3 Mar the series runs from 1 Mar 00:00 to just before 4
        // Mar 00:00 in 30-minute steps, giving 144 buckets, whatever times of day FromDate and
        // ToDate hold.
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, interval);
        // These queries are lazy and are enumerated once, inside AddSeries, which adds each read's
        // value into every bucket its interval covers.
        var peak = _data.Values.Where(x => x.TouCode == RawMeterReadData.RawReadTou.Peak && x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var offpeak = _data.Values.Where(x => x.TouCode == RawMeterReadData.RawReadTou.OffPeak && x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var shoulder = _data.Values.Where(x => x.TouCode == RawMeterReadData.RawReadTou.Shoulder && x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var flat = _data.Values.Where(x => x.TouCode == RawMeterReadData.RawReadTou.Flat && x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var control = _data.Values.Where(x => x.TouCode == RawMeterReadData.RawReadTou.Controlled && x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        // The names PK, OP, SH, FL and CTL must match the Set lookups below, and adding a name
        // twice to the same series throws from the underlying dictionary.
        series.AddSeries("PK", peak);
        series.AddSeries("OP", offpeak);
        series.AddSeries("SH", shoulder);
        series.AddSeries("FL", flat);
        series.AddSeries("CTL", control);

        // Stack mode piles the five traces per bucket, so each bar's height is the total positive
        // consumption for that interval. BarGap 0 leaves no space between neighbouring bars.
        this._chartConsumptionLayout.BarMode = BarModeEnum.Stack;
        this._chartConsumptionLayout.BarGap = 0;
        // MinAllowed 0 keeps the y range from going below zero, and FixedRange stops zooming on y.
        // Together with the horizontal select direction and zoom drag mode, the user can zoom only
        // along time.
        this._chartConsumptionLayout.YAxis = new List<YAxis> {
                new YAxis
                {
                    MinAllowed=0,
                    FixedRange=true
                }
            };
        this._chartConsumptionLayout.Margin = new Margin { T = margin };
        this._chartConsumptionLayout.SelectDirection = SelectDirectionEnum.H;
        this._chartConsumptionLayout.DragMode = DragModeEnum.Zoom;

        // A new list replaces any earlier traces. All traces share the bucket start times as X,
        // and every Y array has the same length because each set is sized to the series' points.
        // Traces are added as Peak, Flat, Shoulder, OffPeak, Controlled, which sets the order the
        // bars stack in, not the order the sets were added.
        _chartConsumptionData = new List<ITrace>();
        _chartConsumptionData.Add(new Bar()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["PK"].Values.Cast<object>()],
            Name = "Peak",
            Marker = new Plotly.Blazor.Traces.BarLib.Marker()
            {
                Color = "#045a8d",
                Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line()
                {
                    Width = 0
                }
            }
        });

        _chartConsumptionData.Add(new Bar()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["FL"].Values.Cast<object>()],
            Name = "Flat",
            Marker = new Plotly.Blazor.Traces.BarLib.Marker()
            {
                Color = "#2b8cbe",
                Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line()
                {
                    Width = 0
                }
            }
        });
        _chartConsumptionData.Add(new Bar()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["SH"].Values.Cast<object>()],
            Name = "Shoulder",
            Marker = new Plotly.Blazor.Traces.BarLib.Marker()
            {
                Color = "#74a9cf",
                Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line()
                {
                    Width = 0
                }
            }
        });

        _chartConsumptionData.Add(new Bar()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["OP"].Values.Cast<object>()],
            Name = "OffPeak",
            Marker = new Plotly.Blazor.Traces.BarLib.Marker()
            {
                Color = "#bdc9e1",
                Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line()
                {
                    Width = 0
                }
            }
        });
        _chartConsumptionData.Add(new Bar()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["CTL"].Values.Cast<object>()],
            Name = "Controlled",
            Marker = new Plotly.Blazor.Traces.BarLib.Marker()
            {
                Color = "#f1eef6",
                Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line()
                {
                    Width = 0
                }
            }
        });
    }

    /// <summary>
    /// Draws generation as a filled area made from consumption reads with negative values. Its
    /// default of 5-minute buckets is finer than the 30 minutes the other charts use, so a
    /// 30-minute read is repeated in six buckets.
    /// </summary>
    private void DoGenerationChart(int interval = 5)
    {
        int margin = 30;
        int lineWidth = 5;
        if (_data == null)
        {
            return;
        }

        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, interval);
        // Multiplying by -1 turns the negative reads positive, so the area fills upward from zero
        // and the y axis minimum of 0 still fits.
        var gen = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue < 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, -1 * x.ReadValue));
        series.AddSeries("GEN", gen);
        this._chartGenerationLayout.YAxis = new List<YAxis> {
                new YAxis
                {
                    MinAllowed=0,
                    FixedRange=true
                }
            };
        this._chartGenerationLayout.Margin = new Margin { T = margin };
        // The title repeats the account and date range because this chart's layout gets no other
        // heading.
        this._chartGenerationLayout.Title = new Title
        {
            Text = $"Generation for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}"
        };
        this._chartGenerationLayout.SelectDirection = SelectDirectionEnum.H;
        this._chartGenerationLayout.DragMode = DragModeEnum.Zoom;

        _chartGenerationData = new List<ITrace>();
        _chartGenerationData.Add(new Scatter()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["GEN"].Values.Cast<object>()],
            Name = "Generation",
            Fill = FillEnum.ToZeroY,
            Mode = ModeFlag.Lines,
            FillColor = "#9dc6e0",
            Line = new Line
            {
                Color = "004c6d",
                Width = lineWidth
            }
        });
    }
    /// <summary>
    /// Derives demand per 30-minute bucket from consumption energy E and reactive Q. It plots kW as
    /// a filled line and kVA as markers, and marks the highest kVA bucket with a label and a
    /// vertical dotted line.
    /// </summary>
    private void DoDemandChart()
    {
        int margin = 30;
        int lineWidth = 1;
        int lineWidthDash = 2;
        int lineWidthMax = 3;
        if (_data == null)
        {
            return;
        }


        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        // Kept at 30 because the factor of 2 below turns a half-hour total into an hourly rate;
        // another bucket width would need a different factor.
        int demandInterval = 30;
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, demandInterval);
        // Only positive consumption reads go into E, so negative reads lower neither E nor the
        // demand figures.
        var e = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var enetDem = series.AddSeries("E", e);
        var q = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Reactive && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var qnetDem = series.AddSeries("Q", q);
        // Both arrays are filled index for index with the series categories, so their length
        // equals Points, which the array overload of AddSeries requires.
        var kw = new decimal[series.Points];
        var kva = new decimal[series.Points];
        for (int i = 0; i < series.Points; i++)
        {
            double e1 = (double)enetDem.Values[i];
            double q1 = (double)qnetDem.Values[i];

            // Example: E = 1.2 and Q = 0.5 in a bucket give kW = 2.4 and kVA = 2 × √(1.44 + 0.25)
            // = 2 × 1.3 = 2.6, each rounded to one decimal place before conversion to decimal.
            double kw1 = (e1 * 2);
            double kva1 = 2 * Math.Sqrt(Math.Pow(e1, 2) + Math.Pow(q1, 2));
            kw[i] = (decimal)Math.Round(kw1, 1);
            kva[i] = (decimal)Math.Round(kva1, 1);
        }
        series.AddSeries("KW", kw);
        series.AddSeries("KVA", kva);
        // Max on an empty array throws InvalidOperationException, so this line and the peak lookup
        // below need at least one point in the series.
        System.Console.WriteLine($"kw  {series.Set["KW"].Values.Max()}");

        this._chartDemandLayout.YAxis = new List<YAxis> {
                new YAxis
                {
                    MinAllowed=0,
                    FixedRange=true
                }
            };

        this._chartDemandLayout.Margin = new Margin { T = margin };
        this._chartDemandLayout.Title = new Title
        {
            Text = $"Demand for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}"
        };
        this._chartDemandLayout.SelectDirection = SelectDirectionEnum.H;
        this._chartDemandLayout.DragMode = DragModeEnum.Zoom;

        _chartDemandData = new List<ITrace>();

        _chartDemandData.Add(new Scatter()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["KVA"].Values.Cast<object>()],
            Name = "kVA",
            Mode = ModeFlag.Markers,
            FillColor = "#5886a5",
            Line = new Line
            {
                Color = "#ff6361",
                Width = lineWidth
            },
            Opacity = 0.5m
        });
        _chartDemandData.Add(new Scatter()
        {
            X = [.. series.Categories.Cast<object>()],
            Y = [.. series.Set["KW"].Values.Cast<object>()],
            Name = "kW",
            Fill = FillEnum.ToZeroY,
            Mode = ModeFlag.Lines,
            FillColor = "#c1e7ff",
            Line = new Line
            {
                Color = "#004c6d",
                Width = lineWidth
            },
            Opacity = 0.5m
        });
        // IndexOf returns the first bucket holding the maximum, so on a tie the earliest bucket is
        // marked. That bucket's start time positions both the label and the line.
        var max = series.Set["KVA"].Values.Max();
        var indexOfMax = Array.IndexOf(series.Set["KVA"].Values, max);
        var dateOfMax = series.Categories[indexOfMax];
        this._chartDemandLayout.Annotations = new List<Plotly.Blazor.LayoutLib.Annotation>();
        // YAnchor Bottom puts the label's lower edge at the peak value, so the text sits just
        // above the highest kVA point in data coordinates.
        this._chartDemandLayout.Annotations.Add(new Plotly.Blazor.LayoutLib.Annotation
        {
            X = dateOfMax,
            Y = max,
            YAnchor = Plotly.Blazor.LayoutLib.AnnotationLib.YAnchorEnum.Bottom,
            ShowArrow = false,
            Text = $"Max KVA={max}",
            Arrowhead = 1,
            ArrowSize = lineWidth,
            ArrowColor = "#636363",
            ArrowWidth = lineWidthDash,
            Ax = -20,
            Ay = 30,
            XRef = "x",
            YRef = "y"
        });
        this._chartDemandLayout.Shapes = new List<Plotly.Blazor.LayoutLib.Shape>();
        // YRef paper with Y0 0 and Y1 1 makes the line span the full plot height at any y zoom,
        // while X0 and X1 in data units pin it to the peak bucket.
        this._chartDemandLayout.Shapes.Add(new Plotly.Blazor.LayoutLib.Shape
        {
            Type = Plotly.Blazor.LayoutLib.ShapeLib.TypeEnum.Line,
            YRef = "paper",
            Y0 = 0,
            Y1 = 1,
            XRef = "x",
            X0 = dateOfMax,
            X1 = dateOfMax,
            Line = new Plotly.Blazor.LayoutLib.ShapeLib.Line
            {
                Color = "red",
                Dash = "dot",
                Width = lineWidthMax
            }
        });

    }
    /// <summary>
    /// Averages net consumption into a grid of 48 half-hour slots by 7 weekdays across the whole
    /// range and shows it as a heat map.
    /// </summary>
    private void DoHeatMap()
    {

        if (_data == null)
        {
            return;
        }

        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        int heatMapIntervalMins = 30;
        this._chartHeatMapLayout.Title = new Title
        {
            Text = $"HeatMap for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}"
        };
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, heatMapIntervalMins);
        // There is no sign filter here, so negative reads offset positive ones in each bucket,
        // unlike the consumption and demand charts.
        var values = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var net = series.AddSeries("NET", values);

        // The arrays are indexed [slot, day]. Slots run 0 to 47, and days follow DayOfWeek, so
        // Sunday is column 0.
        var accumulated = new decimal[48, 7];
        var countedValues = new int[48, 7];
        var average = new decimal[48, 7];
        for (int i = 0; i < series.Points; i++)
        {
            var v = net.Values[i];
            var d = series.Categories[i];
            var dayOfWeek = (int)d.DayOfWeek;
            // Example: a bucket starting at 13:30 gives (13 × 60 + 30) / 30 = 27. This lands on
            // whole slots only because the series uses 30-minute buckets.
            var timeBucket = ((d.Hour * 60) + d.Minute) / 30;
            accumulated[timeBucket, dayOfWeek] += v;
            countedValues[timeBucket, dayOfWeek] += 1;
            // The average is recomputed after each addition, so after the loop each cell holds the
            // mean over every date of that weekday in the range, rounded to three places. Buckets
            // with no reads count as zeros, and cells for weekdays outside the range stay 0.
            average[timeBucket, dayOfWeek] = Math.Round(accumulated[timeBucket, dayOfWeek] / countedValues[timeBucket, dayOfWeek], 3);
        }
        var times = new string[48];
        for (int i = 0; i < 48; i++)
        {
            // Only the time of day is used, from DateTime.MinValue plus i half hours in 12-hour
            // form. In en-US formatting slot 0 reads 12:00 AM and slot 27 reads 01:30 PM.
            var d = DateTime.MinValue.AddMinutes(i * 30);
            times[i] = $"{d:hh:mm tt}";
        }
        var dow = new string[7];
        for (int i = 0; i < 7; i++)
        {
            // 2 Jan 2000 was a Sunday, so label i names the same day as (DayOfWeek)i and matches
            // the grid's columns.
            var d = new DateTime(2000, 1, 2).AddDays(i);
            dow[i] = $"{d:ddd}";
        }

        this._chartHeatMapData = new List<ITrace>();
        var rows = new List<List<decimal>>();
        // Transposes the grid so Z has one row per weekday (the Y labels), each holding 48 slot
        // values (the X labels), which is the row order the heat map reads.
        for (int x = 0; x < 7; x++)
        {
            var row = new List<decimal>();
            for (int y = 0; y < 48; y++)
            {
                row.Add(average[y, x]);
            }
            rows.Add(row);
        }
        var heatmap = new HeatMap()
        {
            X = [.. times.Cast<object>()],
            Y = [.. dow.Cast<object>()],
            Z = [.. rows.Cast<object>()]
        };
        _chartHeatMapData.Add(heatmap);

    }
    /// <summary>
    /// Builds the same weekday-by-half-hour average grid as DoHeatMap and shows it as a 3D surface.
    /// </summary>
    private void Do3d()
    {

        if (_data == null)
        {
            return;
        }

        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        int heatMapIntervalMins = 30;
        this._chartHeatMapLayout.Title = new Title
        {
            Text = $"HeatMap for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}"
        };
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, heatMapIntervalMins);
        var values = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var net = series.AddSeries("NET", values);

        var accumulated = new decimal[48, 7];
        var countedValues = new int[48, 7];
        var average = new decimal[48, 7];
        for (int i = 0; i < series.Points; i++)
        {
            var v = net.Values[i];
            var d = series.Categories[i];
            var dayOfWeek = (int)d.DayOfWeek;
            var timeBucket = ((d.Hour * 60) + d.Minute) / 30;
            accumulated[timeBucket, dayOfWeek] += v;
            countedValues[timeBucket, dayOfWeek] += 1;
            average[timeBucket, dayOfWeek] = Math.Round(accumulated[timeBucket, dayOfWeek] / countedValues[timeBucket, dayOfWeek], 3);
        }
        var times = new string[48];
        for (int i = 0; i < 48; i++)
        {
            var d = DateTime.MinValue.AddMinutes(i * 30);
            times[i] = $"{d:hh:mm tt}";
        }
        var dow = new string[7];
        for (int i = 0; i < 7; i++)
        {
            var d = new DateTime(2000, 1, 2).AddDays(i);
            dow[i] = $"{d:ddd}";
        }

        this._chart3DData = new List<ITrace>();
        var rows = new List<List<decimal>>();
        for (int x = 0; x < 7; x++)
        {
            var row = new List<decimal>();
            for (int y = 0; y < 48; y++)
            {
                row.Add(average[y, x]);
            }
            // Each row and the time labels are reversed together, so column j of Z still matches
            // label j of X while the time axis runs from the last slot to the first.
            row.Reverse();
            rows.Add(row);
        }
        var heatmap = new Surface()
        {
            X = [.. Enumerable.Reverse(times).Cast<object>()],
            Y = [.. dow.Cast<object>()],
            Z = [.. rows.Cast<object>()]
        };
        _chart3DData.Add(heatmap);

    }
    /// <summary>
    /// Draws one line per calendar day of net consumption across its half-hour slots. The legend
    /// groups the lines by month, and each day is sent to an x axis chosen by weekday, Saturday or
    /// Sunday.
    /// </summary>
    private void DoProfileChart()
    {

        if (_data == null)
        {
            return;
        }

        DateTime fromDate = _data.FromDate;
        DateTime toDate = this._data.ToDate;
        int heatMapIntervalMins = 30;
        this._chartProfileLayout.Title = new Title
        {
            Text = $"Profile for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}"
        };
        var series = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, heatMapIntervalMins);
        var values = _data.Values.Where(x => x.ReadType == RawMeterReadData.RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var net = series.AddSeries("NET", values);
        var netvals = net.Values;
        var cats = series.Categories;
        var axis = new Dictionary<string, bool>();
        // Categories are in time order, so grouping by Date yields the days in order, each holding
        // that day's 48 bucket starts.
        foreach (var g in cats.GroupBy(x => x.Date))
        {
            // Find the starting index of this date
            int startIndex = Array.IndexOf(cats, g.Key);

            // Each date's midnight is a category, because the series starts at a midnight and
            // steps by 30 minutes. IndexOf therefore finds it, and the next 48 values are that
            // day's slots.
            decimal[] groupValues = netvals.Skip(startIndex).Take(48).ToArray();
            var month = $"{g.Key:MMMM}";
            var day = $"{g.Key:dd-MMM-yy}";
            // The first day seen in each month shows its legend entry; later days in that month
            // share the LegendGroup and stay out of the legend.
            bool showLegend = !axis.ContainsKey(month);
            if (showLegend)
            {
                axis.Add(month, true);
            }

            // Weekdays go to x, Saturdays to x2 and Sundays to x3, so weekend profiles are plotted
            // on axes separate from weekdays.
            string x = g.Key.DayOfWeek == DayOfWeek.Sunday ? "x3" : g.Key.DayOfWeek == DayOfWeek.Saturday ? "x2" : "x";
            string y = "Y";
            var trace = new Scatter()
            {
                Mode = ModeFlag.Lines | ModeFlag.Markers,
                X = [.. g.Select(x => x.ToString("HH:mm")).Cast<object>()],
                Y = [.. groupValues.Cast<object>()],
                Name = day,
                XAxis = x,
                YAxis = y,
                LegendGroup = month,
                ShowLegend = showLegend,
                LegendGroupTitle = new LegendGroupTitle
                {
                    Text = month
                }
            };
            this._chartProfileData.Add(trace);
        }
    }
    /// <summary>
    /// Stores the data under the fixed name key, so each call overwrites the previous value. It
    /// records the write time in _timeToSave before timing a read back.
    /// </summary>
    private async Task SaveToLocal(RawMeterReadData data2)
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        var output = CompressData(data2);
        await localStorage.SetItemAsync("key", output);
        stopwatch.Stop();
        _timeToSave = stopwatch.ElapsedMilliseconds;
        await this.LoadFromLocal();

    }
    /// <summary>
    /// Times a read of the stored string. The value read is discarded, and only the duration is
    /// kept in _timeToGetLocalStorage.
    /// </summary>
    private async Task LoadFromLocal()
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        _ = await this.localStorage.GetItemAsync<string>("key");
        stopwatch.Stop();
        _timeToGetLocalStorage = stopwatch.ElapsedMilliseconds;

    }


    /// <summary>
    /// Base64 turns the gzip bytes into text so they can be stored as a string value.
    /// </summary>
    private string CompressData(RawMeterReadData data2)
    {
        string json = JsonSerializer.Serialize(data2);
        return Convert.ToBase64String(Compress(System.Text.Encoding.UTF8.GetBytes(json)));
    }


    /// <summary>
    /// The inner using disposes the GZipStream before ToArray runs, which writes the final
    /// compressed block and the gzip trailer. Reading the memory stream earlier would give
    /// incomplete gzip data.
    /// </summary>
    public static byte[] Compress(byte[] bytes)
    {
        using (var memoryStream = new MemoryStream())
        {
            using (var gzipStream = new GZipStream(memoryStream, CompressionLevel.Optimal))
                gzipStream.Write(bytes, 0, bytes.Length);

            return memoryStream.ToArray();
        }
    }


    /// <summary>
    /// A fixed grid of buckets over whole days, from the start date through the end date, with
    /// named value sets aligned to it by index. Categories holds each bucket's start, and every
    /// set's Values array has one entry per category.
    /// </summary>
    public class TimeSeries
    {

        /// <summary>
        /// Both dates are truncated to midnight in the constructor, so the times of day passed in
        /// do not affect the range.
        /// </summary>
        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;
        private DateTime[] _categories = [];
        /// <summary>
        /// _bucketFromDate is the first bucket start. _bucketToDate is the exclusive end: the
        /// bucket holding midnight after the last date.
        /// </summary>
        private readonly DateTime _bucketFromDate;
        private readonly DateTime _bucketToDate;
        private readonly TimeSeriesUnit _unit = TimeSeriesUnit.Minute;
        private readonly int _qty = 0;
        /// <summary>
        /// Week buckets are whole multiples of qty weeks counted from this date.
        /// </summary>
        private readonly DateTime _baseWeek = new DateTime(2000, 1, 2); //Sunday
        private readonly Dictionary<string, TimeSeriesSet> _sets = [];  // [Name, TimeSeriesSet]
        public DateTime[] Categories { get => _categories; }
        public Dictionary<string, TimeSeriesSet> Set { get => _sets; }

        public int Points { get => this.Categories.Length; }
        /// <summary>
        /// Example: Minute unit, qty 30, from 1 Mar 14:00 to 3 Mar 09:00 gives buckets from 1 Mar
        /// 00:00 to 3 Mar 23:30, 144 points. qty must be positive for the Minute, Day and Week
        /// units, because Bucket and Index divide by it.
        /// </summary>
        public TimeSeries(DateTime fromDate, DateTime toDate, TimeSeriesUnit unit, int qty)
        {
            this._unit = unit;
            this._qty = qty;
            this._fromDate = fromDate.Date;
            this._toDate = toDate.Date;
            this._bucketFromDate = Bucket(this._fromDate);
            this._bucketToDate = Bucket(this._toDate.AddDays(1));
            var cat = new List<DateTime>();
            for (var d = this._bucketFromDate; d < this._bucketToDate; d = AddBucket(d))
            {
                cat.Add(d);
            }
            // When the end bucket is not after the start there are no categories, so Points is 0
            // and every set added later is empty.
            if (cat.Count == 0)
            {
                return;
            }
            this._categories = [.. cat];

        }

        /// <summary>
        /// Takes values already aligned to Categories, whose length must equal Points. The caller's
        /// array is stored, not copied. The set is placed in Set before the length check, so on a
        /// mismatch the name is already taken by a zero-filled set when the exception is thrown. A
        /// repeated name throws from Dictionary.Add.
        /// </summary>
        public TimeSeriesSet AddSeries(string name, decimal[] values)
        {
            var set = new TimeSeriesSet
            {
                Name = name,
                Values = new decimal[_categories.Length]
            };
            this._sets.Add(set.Name, set);
            if (values.Length == set.Values.Length)
            {
                set.Values = values;
            }
            else
            {
                throw new ArgumentOutOfRangeException("values", $"Values must have a length of {set.Values.Length}");
            }
            return set;

        }

        /// <summary>
        /// Adds each read into every bucket its interval touches, from the bucket of FromDate to
        /// the bucket of FromDate plus Mins minus one minute. Example with 30-minute buckets: a
        /// 5-minute read at 10:05 falls only in the 10:00 bucket, so six such reads sum there. With
        /// 5-minute buckets, a 30-minute read at 10:00 adds its full value to each of six buckets.
        /// </summary>
        public TimeSeriesSet AddSeries(string name, IEnumerable<SimpleIntervalValues> values)
        {
            var set = new TimeSeriesSet
            {
                Name = name,
                Values = new decimal[_categories.Length]
            };
            this._sets.Add(set.Name, set);
            foreach (var v in values) //apply a date and value
            {
                var fromDate = v.FromDate;
                var indexOfFromDate = this.Index(fromDate);
                var indexOfToDate = this.Index(fromDate.AddMinutes(v.Mins - 1));
                for (int i = indexOfFromDate; i <= indexOfToDate; i++)
                {
                    // Indices outside the grid are skipped, so a read that starts before the range
                    // still fills the in-range buckets up to its end.
                    if (i < 0 || i >= set.Values.Length)
                    {
                        continue;
                    }
                    set.Values[i] += v.Value;
                }
            }
            return set;

        }

        /// <summary>
        /// Maps a time to its bucket number: whole units elapsed since the first bucket, divided by
        /// qty. Times outside the range from the first bucket up to the end give -1. Example:
        /// Minute, qty 30, first bucket 1 Mar 00:00, time 1 Mar 10:15 gives 615 / 30 = 20.
        /// </summary>
        public int Index(DateTime d)
        {
            if (d < _bucketFromDate || d >= _bucketToDate)
            {
                // Out of range, don't calculate negative index
                return -1;
            }

            switch (this._unit)
            {
                case TimeSeriesUnit.Minute:
                    var minutesIndex = d.Subtract(this._bucketFromDate);
                    return (int)minutesIndex.TotalMinutes / this._qty;

                case TimeSeriesUnit.Day:
                    var daysIndex = d.Subtract(this._bucketFromDate);
                    return (int)daysIndex.TotalDays / this._qty;

                case TimeSeriesUnit.Month:
                    // Counts calendar months between the two dates, so the day within each month
                    // does not affect the result.
                    int startMonths = (this._bucketFromDate.Year * 12) + this._bucketFromDate.Month;
                    return ((d.Year * 12) + d.Month - startMonths) / this._qty;

                case TimeSeriesUnit.Week:
                    var weeksIndex = d.Subtract(this._bucketFromDate);
                    return (int)weeksIndex.TotalDays / (7 * this._qty);

                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + this._unit.ToString() + " ");
            }
        }

        /// <summary>
        /// Rounds a time down to the start of its bucket. Minute and Day count whole units since
        /// DateTime.MinValue and round down to a multiple of qty: with qty 30, 10:47 becomes 10:30,
        /// and midnight maps to itself because 1440 is a multiple of 30. Month returns the first of
        /// the month.
        /// </summary>
        public DateTime Bucket(DateTime d)
        {
            switch (this._unit)
            {
                case TimeSeriesUnit.Minute:
                    var timePassed = d.Subtract(DateTime.MinValue);
                    var minuteBucket = (int)timePassed.TotalMinutes / this._qty * this._qty;
                    return DateTime.MinValue.AddMinutes(minuteBucket);

                case TimeSeriesUnit.Day:
                    timePassed = d.Subtract(DateTime.MinValue);
                    int dayBucket = (int)timePassed.TotalDays / this._qty * this._qty;
                    return DateTime.MinValue.AddDays(dayBucket);

                case TimeSeriesUnit.Month:
                    return new DateTime(d.Year, d.Month, 1); // Always the first day of the month

                case TimeSeriesUnit.Week:
                    var start = d.Date;
                    start.AddDays(-1 * (int)d.DayOfWeek);

                    // Counts whole blocks of qty weeks from _baseWeek. Example with qty 1: 17 Jan
                    // 2000 is 15 days on, 15 / 7 truncates to 2, and the bucket is 16 Jan 2000.
                    var numWeeksInDays = d.Subtract(this._baseWeek).TotalDays / 7 / this._qty;
                    int weekBucket = (int)numWeeksInDays * this._qty * 7; // Bucket by weeks

                    return this._baseWeek.AddDays(weekBucket);

                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + this._unit.ToString() + " ");
            }
        }
        /// <summary>
        /// Steps from one bucket start to the next. The constructor's loop relies on it landing on
        /// the same starts that Bucket and Index count from.
        /// </summary>
        private DateTime AddBucket(DateTime d)
        {

            switch (this._unit)
            {
                case TimeSeriesUnit.Minute:
                    return d.AddMinutes(this._qty);
                case TimeSeriesUnit.Day:
                    return d.AddDays(this._qty);
                case TimeSeriesUnit.Month:
                    return d.AddMonths(this._qty);
                case TimeSeriesUnit.Week:
                    return d.AddDays(this._qty * 7);
                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + this._unit.ToString() + " ");
            }
        }
        public record SimpleValues(DateTime FromDate, DateTime ToDate, decimal Value);
        /// <summary>
        /// The input form read by the interval overload of AddSeries: a start time, a length in
        /// minutes, and a value added to each bucket covered.
        /// </summary>
        public record SimpleIntervalValues(DateTime FromDate, int Mins, decimal Value);
        public record ClassifiedValue(string Series, DateTime FromDate, int Mins, decimal Value);

        /// <summary>
        /// A named value array kept in Set; AddSeries sizes Values to the series' point count.
        /// </summary>
        public class TimeSeriesSet
        {
            public string Name { get; set; } = string.Empty;
            public decimal[] Values { get; set; } = [];
        }

        /// <summary>
        /// The bucket width kind, combined with the qty passed to the constructor.
        /// </summary>
        public enum TimeSeriesUnit
        {
            Minute,
            Day,
            Week,
            Month
        }
    }
}
