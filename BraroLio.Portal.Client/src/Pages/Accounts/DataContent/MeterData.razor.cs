/*
 * Loads an account's raw meter reads and turns them into six Plotly chart models: stacked
 * time-of-use consumption bars, a generation area, demand lines with a peak marker, a weekday by
 * time-of-day heat map, a 3D surface of the same averages, and one profile line per day.
 * OnParametersSetAsync fetches the data through the cascaded OrgService, stores it in _data and
 * times the call, then runs each Do* chart method in turn. Each chart method returns early when
 * _data is null. Each one builds its own nested TimeSeries grid of whole days from FromDate to
 * ToDate, filters reads by direction, time-of-use code or sign, and writes into that chart's
 * layout and trace fields. Title and SubTitle read the shared loading flag and timing counters.
 * Separate helpers gzip and base64-encode the data for browser local storage and time the save and
 * the read-back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Blazored.LocalStorage;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using Plotly.Blazor.LayoutLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.IO.Compression;
using BraroLio.Portal.Model.Models.Dashboards;
using static BraroLio.Portal.Model.Models.Dashboards.RawMeterReadData;


namespace BraroLio.Portal.Client.Pages.Accounts.DataContent;
[Authorize]
public partial class MeterData
{
    [Parameter]
    public required string OrgCode { get; set; }
    [Parameter]
    public required string AccountNumber { get; set; }
    [Parameter]
    public required string command { get; set; }
    /// <summary>
    /// Its Api chain is the only data source shown; OnParametersSetAsync asks it for the account's
    /// RawDetailedData.
    /// </summary>
    [CascadingParameter]
    public required Portal.Controls.General.OrgService OrgService { get; set; }
    List<BreadcrumbItem>? Breadcrumbs { get; set; } = null;
    private string Title()
    {
        // Before the first load completes, or while a reload is running, the date range is left
        // out; afterwards FromDate and ToDate are shown in dd-MMM-yyyy format.
        return _dataInProgress || _data == null ? $"Account {AccountNumber} meter data detail" : $"Account {AccountNumber} meter data detail - {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}";
    }
    private string SubTitle()
    {
        // _reads and _timeInMs keep the values from the last completed load, so during a reload
        // only "loading...." is shown.
        return _dataInProgress ? "loading...." : $"Loaded {_reads} reads in {_timeInMs}ms";
    }
    /// <summary>
    /// Set around the fetch in OnParametersSetAsync; Title and SubTitle switch text on it.
    /// </summary>
    bool _dataInProgress = false;
    /// <summary>
    /// Elapsed milliseconds of the fetch and cast only; chart building is not included.
    /// </summary>
    long _timeInMs;
    int _reads;
    /// <summary>
    /// Set by SaveToLocal and LoadFromLocal; OnParametersSetAsync does not update them.
    /// </summary>
    long _timeToSave;
    long _timeToGetLocalStorage;

    [Inject]
    private ILocalStorageService localStorage { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    RawMeterReadData? _data;
    /// <summary>
    /// Runs on each parameter set, so every change of AccountNumber refetches and rebuilds all six
    /// charts from scratch.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        _dataInProgress = true;
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        // The request passes an empty argument dictionary; the direct cast requires the returned
        // object to be a RawMeterReadData.
        var result = await OrgService.Api
                .Account[AccountNumber]
                .Data["RawDetailedData"]
                .Execute(new Dictionary<string, string>());
        _data = (RawMeterReadData)result;
        stopwatch.Stop();

        // The flag is cleared and counters are set before the charts are built, because every Do*
        // method returns early without _data.
        _dataInProgress = false;
        _timeInMs = stopwatch.ElapsedMilliseconds;
        _reads = _data.Values.Count;

        // Timestamps with milliseconds are written to the console between chart builds, so the
        // cost of each chart shows as the gap between lines.
        Console.WriteLine($"{DateTime.Now:HH:mm:ss fff} graph start");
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
    /// Stacks positive consumption by time-of-use code into bars of interval minutes, 30 by
    /// default. With 30-minute buckets, each day in the range yields 48 bars.
    /// </summary>
    void DoConsumptionChart(int interval = 30)
    {
        int marginTop = 10;
        if (_data == null)
            return;

        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        // The grid runs from midnight of FromDate up to, but not including, midnight after ToDate.
        // Every series added to it is an array aligned index by index with ts.Categories.
        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, interval);

        // Only reads greater than zero are kept here; negative consumption reads feed the
        // generation chart instead.
        var peakSeries = _data.Values.Where(x => x.TouCode == RawReadTou.Peak && x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var offpeakSeries = _data.Values.Where(x => x.TouCode == RawReadTou.OffPeak && x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var shoulderSeries = _data.Values.Where(x => x.TouCode == RawReadTou.Shoulder && x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var flatSeries = _data.Values.Where(x => x.TouCode == RawReadTou.Flat && x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var ctlSeries = _data.Values.Where(x => x.TouCode == RawReadTou.Controlled && x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));

        // Series names must be distinct within one TimeSeries, because AddSeries registers them
        // with Dictionary.Add, which throws on a duplicate key.
        ts.AddSeries("PK", peakSeries);
        ts.AddSeries("OP", offpeakSeries);
        ts.AddSeries("SH", shoulderSeries);
        ts.AddSeries("FL", flatSeries);
        ts.AddSeries("CTL", ctlSeries);

        // Stack mode with zero gap makes the five time-of-use bars for one bucket form a single
        // continuous column.
        _chartConsumptionLayout.BarMode = BarModeEnum.Stack;
        _chartConsumptionLayout.BarGap = 0;
        // FixedRange stops zooming on the y axis, so together with horizontal select and zoom
        // drag, a drag only narrows the time range.
        _chartConsumptionLayout.YAxis = new List<YAxis> { new YAxis { MinAllowed = 0, FixedRange = true } };
        _chartConsumptionLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = marginTop };
        _chartConsumptionLayout.SelectDirection = SelectDirectionEnum.H;
        _chartConsumptionLayout.DragMode = DragModeEnum.Zoom;
        _chartConsumptionData = new List<ITrace>
            {
                new Bar
                {
                    // Every trace uses the same category array, so bars line up by bucket. The
                    // list order sets the stacking order: Peak, Flat, Shoulder, OffPeak,
                    // Controlled.
                    X = ts.Categories.Cast<object>().ToList(),
                    Y = ts.Set["PK"].Values.Cast<object>().ToList(),
                    Name = "Peak",
                    Marker = new Plotly.Blazor.Traces.BarLib.Marker
                    {
                        Color = "#045a8d",
                        Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line { Width = 0 }
                    },
                },
                new Bar
                {
                    X = ts.Categories.Cast<object>().ToList(),
                    Y = ts.Set["FL"].Values.Cast<object>().ToList(),
                    Name = "Flat",
                    Marker = new Plotly.Blazor.Traces.BarLib.Marker
                    {
                        Color = "#2b8cbe",
                        Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line { Width = 0 }
                    },
                },
                new Bar
                {
                    X = ts.Categories.Cast<object>().ToList(),
                    Y = ts.Set["SH"].Values.Cast<object>().ToList(),
                    Name = "Shoulder",
                    Marker = new Plotly.Blazor.Traces.BarLib.Marker
                    {
                        Color = "#74a9cf",
                        Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line { Width = 0 }
                    },
                },
                new Bar
                {
                    X = ts.Categories.Cast<object>().ToList(),
                    Y = ts.Set["OP"].Values.Cast<object>().ToList(),
                    Name = "OffPeak",
                    Marker = new Plotly.Blazor.Traces.BarLib.Marker
                    {
                        Color = "#bdc9e1",
                        Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line { Width = 0 }
                    },
                },
                new Bar
                {
                    X = ts.Categories.Cast<object>().ToList(),
                    Y = ts.Set["CTL"].Values.Cast<object>().ToList(),
                    Name = "Controlled",
                    Marker = new Plotly.Blazor.Traces.BarLib.Marker
                    {
                        Color = "#f1eef6",
                        Line = new Plotly.Blazor.Traces.BarLib.MarkerLib.Line { Width = 0 }
                    },
                }
            };
    }
    /// <summary>
    /// Plots generation as a filled area on 5-minute buckets. AddSeries adds a read's full value to
    /// every bucket its span touches, so a 30-minute read of -2 gives six buckets of 2.
    /// </summary>
    void DoGenerationChart(int interval = 5)
    {

        int marginTop = 30;
        int lineWidth = 5;

        if (_data == null)
            return;

        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, interval);
        // Generation is taken from consumption-direction reads with negative values, with the sign
        // flipped so the area sits above zero.
        var genSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Consumption && x.ReadValue < 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, -1 * x.ReadValue));


        ts.AddSeries("GEN", genSeries);

        _chartGenerationLayout.YAxis = new List<YAxis> { new YAxis { MinAllowed = 0, FixedRange = true } };
        _chartGenerationLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = marginTop };
        _chartGenerationLayout.Title = new Title { Text = $"Generation for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}" };
        _chartGenerationLayout.SelectDirection = SelectDirectionEnum.H;
        _chartGenerationLayout.DragMode = DragModeEnum.Zoom;
        _chartGenerationData = new List<ITrace>
        {
            new Scatter
            {
                // Fill to zero draws the area under the values, and mode None draws no markers.
                X = ts.Categories.Cast<object>().ToList(),
                Y = ts.Set["GEN"].Values.Cast<object>().ToList(),
                Name = "Generation",
                Fill = FillEnum.ToZeroY,
                Mode = ModeFlag.None,
                FillColor = "#9dc6e0",
                Line=new Plotly.Blazor.Traces.ScatterLib.Line
                {
                    Color="004c6d",
                    Width=lineWidth
                }
            }
        };
    }
    /// <summary>
    /// Converts half-hourly energy into average demand: kW from active energy, and kVA from active
    /// and reactive energy combined.
    /// </summary>
    void DoDemandChart()
    {
        int marginTop = 30;

        int demandWidth = 1;
        int lineWidth = 2;
        int dashWidth = 3;

        if (_data == null)
            return;
        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        // The factor of 2 applied below assumes these 30-minute buckets; changing the interval
        // means changing that factor too.
        var intervalMinutes = 30;
        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, intervalMinutes);
        // Active energy comes from positive consumption reads and reactive energy from positive
        // reactive reads; zero and negative reads are ignored in both.
        var eSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Consumption && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        var qSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Reactive && x.ReadValue > 0).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));
        // e and q share the grid of ts, so index i of each refers to the same bucket start.
        var e = ts.AddSeries("E", eSeries).Values;
        var q = ts.AddSeries("Q", qSeries).Values;
        var kwh = new decimal[ts.Points];
        var kva = new decimal[ts.Points];
        for (int i = 0; i < ts.Points; i++)
        {
            // Worked example: e = 1.5 and q = 2 give kW = 2 × 1.5 = 3.0 and kVA = 2 × sqrt(2.25 +
            // 4) = 2 × 2.5 = 5.0.
            double eValue = (double)e[i];
            double qValue = (double)q[i];

            // Scale up to Kwh
            double total = 2 * eValue; // 60 /30

            // scale up to kVA
            double kvaValue = 2 * Math.Sqrt(Math.Pow(eValue, 2) + Math.Pow(qValue, 2)); // 60 / 30 

            // Both results are rounded to one decimal place before being stored as decimal.
            kwh[i] = (decimal)Math.Round(total, 1);
            kva[i] = (decimal)Math.Round(kvaValue, 1);
        }

        // These overloads take arrays, which must have exactly ts.Points entries or AddSeries
        // throws ArgumentOutOfRangeException.
        ts.AddSeries("KW", kwh);
        ts.AddSeries("KVA", kva);

        // Max over the kW array requires at least one point; an empty grid makes it throw.
        Console.WriteLine($"kw  {ts.Set["KW"].Values.Max()}");

        _chartDemandLayout.YAxis = new List<YAxis> { new YAxis { MinAllowed = 0, FixedRange = true } };
        _chartDemandLayout.Margin = new Plotly.Blazor.LayoutLib.Margin { T = marginTop };
        _chartDemandLayout.Title = new Title { Text = $"Demand for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}" };
        _chartDemandLayout.SelectDirection = SelectDirectionEnum.H;
        _chartDemandLayout.DragMode = DragModeEnum.Zoom;
        _chartDemandData = new List<ITrace>
        {
            new Scatter
            {
                X = ts.Categories.Cast<object>().ToList(),
                Y = ts.Set["KVA"].Values.Cast<object>().ToList(),
                Name = "kVA",
                Mode = ModeFlag.Lines,
                FillColor = "#5886a5",
                Line=new Plotly.Blazor.Traces.ScatterLib.Line
                {
                    Color="#ff6361",
                    Width=demandWidth
                },
                Opacity=0.5m
            },
            new Scatter
            {
                X = ts.Categories.Cast<object>().ToList(),
                Y = ts.Set["KW"].Values.Cast<object>().ToList(),
                Name = "kW",
                Fill = FillEnum.ToZeroY,
                Mode = ModeFlag.None,
                FillColor = "#c1e7ff",
                Line=new Plotly.Blazor.Traces.ScatterLib.Line
                {
                    Color="#004c6d",
                    Width=demandWidth
                },
                Opacity=0.5m

            }
        };

        // add max for kVA
        var maxKva = ts.Set["KVA"].Values.Max();
        // IndexOf returns the first match, so when several buckets tie for the peak, the earliest
        // one is marked.
        var maxKvaIndex = Array.IndexOf(ts.Set["KVA"].Values, maxKva);
        var maxKvaX = ts.Categories[maxKvaIndex];

        // The annotation is pinned in data coordinates to the peak kVA bucket and value, and the
        // text sits just above the point.
        _chartDemandLayout.Annotations = new List<Annotation>();
        _chartDemandLayout.Annotations.Add(new Annotation
        {
            X = maxKvaX,
            Y = maxKva,
            YAnchor = Plotly.Blazor.LayoutLib.AnnotationLib.YAnchorEnum.Bottom,
            ShowArrow = false,
            Text = $"Max KVA={maxKva}",
            Arrowhead = 1,
            ArrowSize = demandWidth,
            ArrowColor = "#636363",
            ArrowWidth = lineWidth,
            Ax = -20,
            Ay = 30,
            XRef = "x",
            YRef = "y",
        });

        // A paper y-reference from 0 to 1 makes the dotted red line span the full plot height at
        // the peak kVA time.
        _chartDemandLayout.Shapes = new List<Shape>();
        _chartDemandLayout.Shapes.Add(new Shape
        {
            Type = Plotly.Blazor.LayoutLib.ShapeLib.TypeEnum.Line,
            YRef = "paper",
            Y0 = 0,
            Y1 = 1,
            XRef = "x",
            X0 = maxKvaX,
            X1 = maxKvaX,
            Line = new Plotly.Blazor.LayoutLib.ShapeLib.Line
            {
                Color = "red",
                Dash = "dot",
                Width = dashWidth
            },
        });
    }
    /// <summary>
    /// Averages net consumption for each half-hour slot on each weekday and shows the result as a 7
    /// by 48 heat map.
    /// </summary>
    void DoHeatMap()
    {
        if (_data == null)
            return;
        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        var intervalMinutes = 30;

        _chartHeatMapLayout.Title = new Title
        {
            Text = $"HeatMap for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}",
        };

        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, intervalMinutes);

        // All consumption-direction reads are taken, positive and negative, so the buckets hold
        // net values.
        var allSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));

        var s = ts.AddSeries("NET", allSeries).Values;

        // Indexed as [slot, day]: 48 half-hour slots by 7 days, where day is the DayOfWeek number
        // with Sunday as 0. avgs holds counts, not averages.
        decimal[,] sums = new decimal[48, 7];
        int[,] avgs = new int[48, 7];
        decimal[,] final = new decimal[48, 7];
        for (int i = 0; i < ts.Points; i++)
        {
            var value = s[i];
            var date = ts.Categories[i];
            var day = (int)date.DayOfWeek;
            // The slot is the minutes since midnight divided by 30; for example 13:30 gives (13 ×
            // 60 + 30) / 30 = 27.
            var interval = ((date.Hour * 60) + date.Minute) / 30;

            sums[interval, day] += value;
            avgs[interval, day] += 1;

            // The running mean is recomputed on each step, so after the loop each cell holds the
            // mean over every bucket for that weekday and slot, rounded to 3 places. Empty buckets
            // count as zero.
            final[interval, day] = Math.Round(sums[interval, day] / avgs[interval, day], 3);
        }

        // X - intervals - TOD
        string[] timeOfDay = new string[48];
        // The labels come from midnight plus i × 30 minutes in 12-hour format; for example, i = 27
        // gives "01:30 PM".
        for (int i = 0; i < 48; i++)
        {

            DateTime baseTime = DateTime.MinValue;
            var time = baseTime.AddMinutes(i * 30);
            timeOfDay[i] = $"{time:hh:mm tt}";
        }

        // Y - days - DOW
        string[] dayOfWeek = new string[7];
        // DateTime is Sun to Sat
        var baseDateSun = new DateTime(2000, 1, 2);
        // Starting from a known Sunday makes label i match DayOfWeek value i, which is the column
        // index used in the sums. The abbreviations follow the current culture.
        for (int i = 0; i < 7; i++)
        {
            var date = baseDateSun.AddDays(i);
            dayOfWeek[i] = $"{date:ddd}";
        }
        _chartHeatMapData = new List<ITrace>();

        // Each inner list is one weekday row of 48 slot values, so Z rows line up with the Y
        // labels and columns with the X labels.
        var stream = new List<List<decimal>>();
        for (int day = 0; day < 7; day++)
        {
            var list = new List<decimal>();
            for (int interval = 0; interval < 48; interval++)
            {
                list.Add(final[interval, day]);
            }
            stream.Add(list);
        }

        var heatMap = new HeatMap
        {
            X = timeOfDay.Cast<object>().ToList(),
            Y = dayOfWeek.Cast<object>().ToList(),
            Z = stream.Cast<object>().ToList(),
        };

        _chartHeatMapData.Add(heatMap);
    }
    /// <summary>
    /// Repeats the heat map aggregation but emits a Surface trace into _chart3DData.
    /// </summary>
    void Do3d()
    {
        if (_data == null)
            return;
        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        var intervalMinutes = 30;

        _chartHeatMapLayout.Title = new Title
        {
            Text = $"HeatMap for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}",
        };

        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, intervalMinutes);

        var allSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));

        var s = ts.AddSeries("NET", allSeries).Values;

        decimal[,] sums = new decimal[48, 7];
        int[,] avgs = new int[48, 7];
        decimal[,] final = new decimal[48, 7];
        for (int i = 0; i < ts.Points; i++)
        {
            var value = s[i];
            var date = ts.Categories[i];
            var day = (int)date.DayOfWeek;
            var interval = ((date.Hour * 60) + date.Minute) / 30;

            sums[interval, day] += value;
            avgs[interval, day] += 1;

            final[interval, day] = Math.Round(sums[interval, day] / avgs[interval, day], 3);
        }

        // X - intervals - TOD
        string[] timeOfDay = new string[48];
        for (int i = 0; i < 48; i++)
        {

            DateTime baseTime = DateTime.MinValue;
            var time = baseTime.AddMinutes(i * 30);
            timeOfDay[i] = $"{time:hh:mm tt}";
        }

        // Y - days - DOW
        string[] dayOfWeek = new string[7];
        // DateTime is Sun to Sat
        var baseDateSun = new DateTime(2000, 1, 2);
        for (int i = 0; i < 7; i++)
        {
            var date = baseDateSun.AddDays(i);
            dayOfWeek[i] = $"{date:ddd}";
        }
        _chart3DData = new List<ITrace>();

        var stream = new List<List<decimal>>();
        for (int day = 0; day < 7; day++)
        {
            var list = new List<decimal>();
            for (int interval = 0; interval < 48; interval++)
            {
                list.Add(final[interval, day]);
            }
            // Each row is reversed, and the X labels are reversed to match, so values stay paired
            // with their slot while the time axis runs from late to early.
            list.Reverse();
            stream.Add(list);
        }

        var surface = new Surface
        {
            X = timeOfDay.Reverse().Cast<object>().ToList(),
            Y = dayOfWeek.Cast<object>().ToList(),
            Z = stream.Cast<object>().ToList(),
        };

        _chart3DData.Add(surface);
    }
    /// <summary>
    /// Adds one line trace per calendar day in the range, grouped in the legend by month.
    /// </summary>
    void DoProfileChart()
    {
        if (_data == null)
            return;
        var fromDate = _data.FromDate;
        var toDate = _data.ToDate;
        var intervalMinutes = 30;

        _chartProfileLayout.Title = new Title
        {
            Text = $"Profile for Account {_data.Account} {_data.FromDate:dd-MMM-yyyy} to {_data.ToDate:dd-MMM-yyyy}",
        };

        var ts = new TimeSeries(fromDate, toDate, TimeSeries.TimeSeriesUnit.Minute, intervalMinutes);

        var allSeries = _data.Values.Where(x => x.ReadType == RawReadDirection.Consumption).Select(x => new TimeSeries.SimpleIntervalValues(x.ReadDateTime, x.Interval, x.ReadValue));

        var s = ts.AddSeries("NET", allSeries).Values;
        // ts.Categories holds consecutive 30-minute bucket starts, beginning at a midnight.
        var labels = ts.Categories;

        // Split the data up into days
        var days = new Dictionary<string, bool>();
        _chartProfileData = new List<ITrace>();
        // Grouping bucket starts by their date gives one group per day, and the key is that day's
        // midnight. That midnight is always in labels, so IndexOf finds the day's first bucket.
        foreach (var day in labels.GroupBy(x => x.Date))
        {
            var date = day.Key;
            var startInterval = Array.IndexOf(labels, date);
            // Taking 48 values means one whole day only when intervalMinutes is 30.
            var valuesForDay = s.Skip(startInterval).Take(48).ToArray();



            // The legend group is keyed by month name alone, so the same month in different years
            // falls into one group.
            var m = $"{date:MMMM}";
            var d = $"{date:dd-MMM-yy}";

            var fl = !days.ContainsKey(m);
            if (fl)
                days.Add(m, true);

            // Weekdays go on axis x, Saturdays on x2 and Sundays on x3, which lets weekend days be
            // drawn against their own x axes.
            var xa = date.DayOfWeek == DayOfWeek.Sunday ? "x3" : date.DayOfWeek == DayOfWeek.Saturday ? "x2" : "x";
            var ya = "Y";
            _chartProfileData.Add(new Scatter
            {
                Mode = ModeFlag.Lines,
                X = day.Select(x => x.ToString("HH:mm")).Cast<object>().ToList(),
                Y = valuesForDay.Cast<object>().ToList(),
                Name = d,
                XAxis = xa,
                YAxis = ya,
                LegendGroup = m,
                ShowLegend = fl,
                LegendGroupTitle = new LegendGroupTitle { Text = m },
            });
            // end for loop
        }
    }
    /// <summary>
    /// Compresses the data, stores it under the fixed key "key", which replaces any earlier value,
    /// and records the time taken. It then reads the value back to time retrieval.
    /// </summary>
    async Task SaveToLocal(RawMeterReadData data2)
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        var cmp = CompressData(data2);
        await localStorage.SetItemAsync<string>("key", cmp);

        stopwatch.Stop();
        _timeToSave = stopwatch.ElapsedMilliseconds;

        await LoadFromLocal();
    }
    async Task LoadFromLocal()
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();
        // The value read back is discarded; only the elapsed time is kept.
        await localStorage.GetItemAsync<string>("key");
        stopwatch.Stop();
        _timeToGetLocalStorage = stopwatch.ElapsedMilliseconds;
    }
    /// <summary>
    /// Serializes with System.Text.Json default options, gzips the UTF-8 bytes and base64-encodes
    /// the result so it can be stored as a string.
    /// </summary>
    string CompressData(RawMeterReadData data2)
    {
        var json = JsonSerializer.Serialize(data2);
        return System.Convert.ToBase64String(Compress(Encoding.UTF8.GetBytes(json)));
    }
    /// <summary>
    /// The GZipStream has to be disposed before ToArray so its final block and trailer are written;
    /// MemoryStream.ToArray still works after the gzip stream closes it.
    /// </summary>
    public static byte[] Compress(byte[] bytes)
    {
        using (var memory = new MemoryStream())
        {
            using (var gzip = new GZipStream(memory, CompressionLevel.Optimal))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return memory.ToArray();
        }
    }
    /// <summary>
    /// Each chart has four fields: a chart reference, a config, a layout and a trace list. The Do*
    /// methods change the layout in place and replace the trace list.
    /// </summary>
    PlotlyChart _chartConsumption;
    Config _chartConsumptionConfig = new Config();
    Layout _chartConsumptionLayout = new Layout();
    IList<ITrace> _chartConsumptionData = new List<ITrace>();

    PlotlyChart _chartProfile;
    Config _chartProfileConfig = new Config();
    Layout _chartProfileLayout = new Layout();
    IList<ITrace> _chartProfileData = new List<ITrace>();

    PlotlyChart _chartGeneration;
    Config _chartGenerationConfig = new Config();
    Layout _chartGenerationLayout = new Layout();
    IList<ITrace> _chartGenerationData = new List<ITrace>();

    PlotlyChart _chartDemand;
    Config _chartDemandConfig = new Config();
    Layout _chartDemandLayout = new Layout();
    IList<ITrace> _chartDemandData = new List<ITrace>();

    PlotlyChart _chartHeatMap;
    Config _chartHeatMapConfig = new Config();
    Layout _chartHeatMapLayout = new Layout();
    IList<ITrace> _chartHeatMapData = new List<ITrace>();

    PlotlyChart _chart3D;
    Config _chart3DConfig = new Config();
    Layout _chart3DLayout = new Layout();
    IList<ITrace> _chart3DData = new List<ITrace>();


    /// <summary>
    /// Builds a fixed grid of bucket start times over whole days and keeps named value arrays
    /// aligned index by index with that grid.
    /// </summary>
    public class TimeSeries
    {
        /// <summary>
        /// A Sunday that anchors week buckets, so that week buckets start on Sundays.
        /// </summary>
        private readonly DateTime _baseWeek = new DateTime(2000, 1, 2);
        private readonly DateTime _fromDate;
        private readonly DateTime _toDate;
        private readonly DateTime _bucketFromDate;
        private readonly DateTime _bucketToDate;
        private readonly TimeSeriesUnit _unit;
        private readonly int _qty;
        /// <summary>
        /// Stays empty when the range produces no buckets, in which case Points is 0 and every
        /// added series has length 0.
        /// </summary>
        private readonly DateTime[] _categories = Array.Empty<DateTime>();

        public DateTime[] Categories
        {
            get { return _categories; }
        }
        private readonly Dictionary<string, TimeSeriesSet> _sets = new Dictionary<string, TimeSeriesSet>();

        public Dictionary<string, TimeSeriesSet> Set
        {
            get { return _sets; }
        }



        public int Points
        {
            get { return Categories.Length; }
        }
        /// <summary>
        /// Both ends are cut to midnight, and the exclusive end is the bucket of the day after
        /// toDate. A one-day range with 30-minute buckets gives 48 categories; if toDate is more
        /// than a day before fromDate, there are none.
        /// </summary>
        public TimeSeries(DateTime fromDate, DateTime toDate, TimeSeriesUnit unit, int qty)
        {
            _unit = unit;
            _qty = qty;

            _fromDate = fromDate.Date;
            _toDate = toDate.Date;
            _bucketFromDate = Bucket(_fromDate);
            _bucketToDate = Bucket(_toDate.AddDays(1));

            var items = new List<DateTime>();
            for (var i = _bucketFromDate; i < _bucketToDate; i = AddBucket(i))
            {
                items.Add(i);
            }
            if (items.Count == 0)
                return;
            _categories = items.ToArray();
        }
        /// <summary>
        /// The set is registered before the length check, so a wrong-length array throws but leaves
        /// a zero-filled set under that name, and a second call with the same name then fails. A
        /// valid array is stored as the same instance, not a copy.
        /// </summary>
        public TimeSeriesSet AddSeries(string name, decimal[] values)
        {
            var newSeries = new TimeSeriesSet
            {
                Name = name,
                Values = new decimal[_categories.Length]
            };
            _sets.Add(newSeries.Name, newSeries);

            if (values.Length == newSeries.Values.Length)
            {
                newSeries.Values = values;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(values), $"Values must have a length of {newSeries.Values.Length}");
            }
            return newSeries;
        }
        /// <summary>
        /// Each read adds its full value to every bucket from the one holding FromDate to the one
        /// holding FromDate + Mins - 1. A 30-minute read at 10:00 ends at 10:29, so it lands only
        /// in the 10:00 bucket of a 30-minute grid. Indexes outside the grid come back as -1 and
        /// are skipped.
        /// </summary>
        public TimeSeriesSet AddSeries(string name, IEnumerable<SimpleIntervalValues> values)
        {
            var newSeries = new TimeSeriesSet
            {
                Name = name,
                Values = new decimal[_categories.Length]
            };
            _sets.Add(newSeries.Name, newSeries);
            foreach (var item in values)
            {
                var d = item.FromDate;
                var startIdx = Index(d);


                var endIdx = Index(d.AddMinutes(item.Mins - 1));
                for (int i = startIdx; i <= endIdx; i++)
                {
                    if (i >= 0 && i < newSeries.Values.Length)
                    {
                        newSeries.Values[i] += item.Value;
                    }
                }
            }
            return newSeries;

        }

        /// <summary>
        /// Returns -1 for dates outside [bucket start, bucket end). The (int) cast applies to the
        /// elapsed total before the division, so the division truncates; with qty 30, a date 95
        /// minutes after the start gives 95 / 30 = 3.
        /// </summary>
        public int Index(DateTime d)
        {
            if (d < _bucketFromDate || d >= _bucketToDate)
                return -1;
            switch (_unit)
            {
                case TimeSeriesUnit.Minute:

                    return (int)d.Subtract(_bucketFromDate).TotalMinutes / _qty;

                case TimeSeriesUnit.Day:
                    return (int)d.Subtract(_bucketFromDate).TotalDays / _qty;

                case TimeSeriesUnit.Month:
                    {
                        // Months are counted as Year × 12 + Month, so the index is the whole-month
                        // difference divided by qty.
                        int baseVal = (_bucketFromDate.Year * 12) + _bucketFromDate.Month;                        
                        return ((d.Year * 12) + d.Month - baseVal) / _qty;
                    }

                case TimeSeriesUnit.Week:
                    // The week index counts whole days from the grid start and divides by 7 × qty.
                    return (int)d.Subtract(_bucketFromDate).TotalDays / (7 * _qty);

                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + _unit.ToString() + " ");
            }
        }
        /// <summary>
        ///  Turn a date value into the key for that bucket
        /// </summary>
        public DateTime Bucket(DateTime d)
        {
            // Minute buckets floor the minutes since DateTime.MinValue to a multiple of qty; with
            // qty 30, 10:47 becomes 10:30 and midnight stays midnight. That minute count fits in
            // an int only for dates before roughly year 4083.
            switch (_unit)
            {
                case TimeSeriesUnit.Minute:
                    {
                        int minutes = (int)d.Subtract(DateTime.MinValue).TotalMinutes / _qty * _qty;

                        return DateTime.MinValue.AddMinutes(minutes);
                    }
                case TimeSeriesUnit.Day:
                    {

                        // Day buckets are anchored on DateTime.MinValue, so with qty above 1 the
                        // groups of days are counted from that date.
                        int days = (int)d.Subtract(DateTime.MinValue).TotalDays / _qty * _qty;

                        return DateTime.MinValue.AddDays(days);

                    }

                case TimeSeriesUnit.Month:
                    return new DateTime(d.Year, d.Month, 1);

                case TimeSeriesUnit.Week:
                    int weeks;
                    // Whole weeks since _baseWeek are floored to a multiple of qty, then turned
                    // back into days.
                    weeks = (int)d.Subtract(_baseWeek).TotalDays / 7 / _qty * _qty * 7;
                    return _baseWeek.AddDays(weeks);

                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + _unit.ToString() + " ");
            }
        }

        /// <summary>
        ///  Move a bucket key on to the key of the next bucket
        /// </summary>
        private DateTime AddBucket(DateTime d)
        {
            // Steps one bucket of qty units forward; month steps use AddMonths, so the steps
            // follow calendar month lengths.
            switch (_unit)
            {
                case TimeSeriesUnit.Minute:
                    return d.AddMinutes(_qty);
                case TimeSeriesUnit.Day:
                    return d.AddDays(_qty);
                case TimeSeriesUnit.Month:
                    return d.AddMonths(_qty);
                case TimeSeriesUnit.Week:
                    return d.AddDays(_qty * 7);
                default:
                    throw new ArgumentOutOfRangeException("_Unit", "_Unit has unknown value " + _unit.ToString() + " ");
            }
        }

        public record SimpleValues(DateTime FromDate, DateTime ToDate, decimal Value);
        /// <summary>
        /// A read for AddSeries: the start time, the span in minutes, and the value added to each
        /// bucket the span touches.
        /// </summary>
        public record SimpleIntervalValues(DateTime FromDate, int Mins, decimal Value);
        public record ClassifiedValue(string Series, DateTime FromDate, int Mins, decimal Value);


        /// <summary>
        /// A named value array; after AddSeries its length equals the number of categories in the
        /// owning TimeSeries.
        /// </summary>
        public class TimeSeriesSet
        {
            public string Name { get; set; } = string.Empty;
            public decimal[] Values { get; set; } = Array.Empty<decimal>();
        }


        public enum TimeSeriesUnit
        {
            Minute,
            Day,
            Week,
            Month
        }
    }
}
