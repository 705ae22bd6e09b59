/*
 * Turns a list of dataframes into six Plotly chart view models that compare them side by side:
 * total consumption, demand, and the peak and off-peak splits of each. GetChartList first calls
 * GetMultiChartData, which builds one trace per dataframe for each series. Each row is read as
 * column 0 for the time, column 1 for consumption and column 3 for demand, and the Q_Peak column's
 * text picks the period ("0" peak, "1" off-peak, "2" shoulder). GetChartViewModel then pairs each
 * trace list with a title, axis label, export settings and a table. For that table,
 * GenerateTableRow rebuilds per-row TableMeterData records from all dataframes and pivots them
 * into one row per timestamp with one cell per title. Total consumption is summed per time and
 * demand is the per-time maximum, in both the traces and the tables.
 */
using System.Globalization;
using System.Text.Json;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.YAxisLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Chart;
using BraroLio.Portal.Model.Interface;
using Title = Plotly.Blazor.LayoutLib.Title;

namespace BraroLio.Portal.Client.Pages.Usage
{
    /// <summary>
    /// Holds no state: each method builds its result only from the dataframes passed in.
    /// </summary>
    public static class ComparisonChartViewHelper
    {
        /// <summary>
        /// Builds all trace lists in one pass, then pairs each with its chart settings. The tables
        /// are computed separately per chart from the raw rows, not from these traces.
        /// </summary>
        public static List<ChartViewModel> GetChartList(List<DataFrame> dataframes)
        {
            MultiChartDataModel chart = GetMultiChartData(dataframes);

            var consumptionChartViewModel =
                GetChartViewModel(ChartType.Consumption, chart.ConsumptionChartData, dataframes);
            var peakChartViewModel =
                GetChartViewModel(ChartType.Peak, chart.PeakChartData, dataframes);
            var offPeakChartViewModel =
                GetChartViewModel(ChartType.OffPeak, chart.OffPeakChartData, dataframes);
            var demandChartViewModel =
                GetChartViewModel(ChartType.Demand, chart.DemandChartData, dataframes);
            var peakDemandChartViewModel =
                GetChartViewModel(ChartType.PeakDemand, chart.PeakDemandChartData, dataframes);
            var offPeakDemandChartViewModel =
                GetChartViewModel(ChartType.OffPeakDemand, chart.OffPeakDemandChartData, dataframes);

            // The returned order pairs each consumption chart with its demand chart: total first,
            // then peak, then off-peak. This differs from the order the view models are built in
            // above.
            return new List<ChartViewModel>
            {
                consumptionChartViewModel,
                demandChartViewModel,
                peakChartViewModel,
                peakDemandChartViewModel,
                offPeakChartViewModel,
                offPeakDemandChartViewModel
            };
        }


        /// <summary>
        /// Every case has the same structure and differs only in titles and the y-axis label:
        /// grouped bars, the shared ChartViewModel.Colorway, a 400px minimum height, a visible mode
        /// bar, responsive sizing and a new PlotlyChart per view model. GenerateTableHeading and
        /// GenerateTableRow run once per chart, so the records are rebuilt from the dataframes for
        /// each of the six charts.
        /// </summary>
        private static ChartViewModel GetChartViewModel(ChartType chartType, IList<ITrace> chartData,
            List<DataFrame> dataframes)
        {
            switch (chartType)
            {
                // The PNG export name is built from the lower-cased enum name, so
                // ChartType.Consumption gives meter-data-consumption. X = 0.05 places the title
                // near the left edge in Plotly's 0 to 1 horizontal range.
                case ChartType.Consumption:
                    return new ChartViewModel
                    {
                        Title = "Consumption",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new
                            {
                                Format = "png",
                                Filename = "meter-data-" + chartType.ToString().ToLower()
                            }
                        },
                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Consumption",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    // The YAxisLib Title is written out in full because the file's
                                    // Title alias points at the layout title type.
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Usage (kWh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // Peak traces hold the raw column-1 values of rows flagged "0", each at its own
                // time. The table under this chart shows the per-timestamp maximum of
                // PeakConsumption instead.
                case ChartType.Peak:
                    return new ChartViewModel
                    {
                        Title = "Peak Consumption",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new { Format = "png", Filename = "meter-data-" + chartType.ToString().ToLower() }
                        },
                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Peak Consumption",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Usage (kWh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // Same settings as Peak, applied to rows flagged "1"; the PNG export is named
                // meter-data-offpeak.
                case ChartType.OffPeak:
                    return new ChartViewModel
                    {
                        Title = "Off-Peak Consumption",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new { Format = "png", Filename = "meter-data-" + chartType.ToString().ToLower() }
                        },
                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Off-Peak Consumption",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Usage (kWh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // Demand charts change the axis label, and their traces are line Scatter traces,
                // on which BarMode has no effect. The table takes the per-timestamp maximum of
                // column 3.
                case ChartType.Demand:
                    return new ChartViewModel
                    {
                        Title = "Demand",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new { Format = "png", Filename = "meter-data-" + chartType.ToString().ToLower() }
                        },

                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Demand",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Demand(kVArh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // The export name here is meter-data-peakdemand. The traces use column 3 of rows
                // flagged "0", at the same times as the Peak chart.
                case ChartType.PeakDemand:
                    return new ChartViewModel
                    {
                        Title = "Peak Demand",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new { Format = "png", Filename = "meter-data-" + chartType.ToString().ToLower() }
                        },
                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Peak Demand",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Demand(kVArh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // Off-peak demand uses the rows flagged "1", the same rows as the off-peak
                // consumption chart, but reads column 3 instead of column 1.
                case ChartType.OffPeakDemand:
                    return new ChartViewModel
                    {
                        Title = "Off-peak Demand",
                        Data = chartData,
                        Columns = GenerateTableHeading(dataframes),
                        Rows = GenerateTableRow(dataframes, chartType),
                        ChartRef = new PlotlyChart(),
                        Config = new Config
                        {
                            DisplayModeBar = DisplayModeBarEnum.True,
                            Responsive = true,
                            ToImageButtonOptions = new { Format = "png", Filename = "meter-data-" + chartType.ToString().ToLower() }
                        },
                        Layout = new Layout
                        {
                            BarMode = BarModeEnum.Group,
                            Title = new Title
                            {
                                Text = "Off-peak Demand",
                                X = 0.05M
                            },
                            YAxis = new List<YAxis>
                            {
                                new()
                                {
                                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                                    {
                                        Text = "Demand(kVArh)"
                                    }
                                }
                            },
                            Colorway = ChartViewModel.Colorway
                        },
                        MinHeight = "400px"
                    };
                // Any other ChartType gives a default-constructed ChartViewModel, with no traces
                // or table set here.
                default:
                    return new ChartViewModel();
            }
        }

        /// <summary>
        /// FindIndex gives the position of the first column of the requested type, or -1 when no
        /// column has it. Callers use the result directly as a row index.
        /// </summary>
        private static int GetColumnIndex(List<DataFrame.DataColumn> dataColumns, DataColumnType columnType)
        {
            return dataColumns.FindIndex(col => col.DataColumnType == columnType);
        }

        /// <summary>
        /// Yields the x values for the consumption and demand traces. The cell objects themselves
        /// are kept, so x values keep the type the rows hold. A frame with no rows gives an empty
        /// list.
        /// </summary>
        private static List<object> GetTimesFromDataframe(DataFrame dataframe)
        {
            var timestamps = new List<object>();
            if (dataframe.Data.Count > 0)
            {
                // One entry per distinct text of column 0, in first-seen order: the groups that
                // GetTotalConsumptionValues and GetDemand give one value each, whatever the rows'
                // period flags.
                var seen = new HashSet<string>();
                foreach (var item in dataframe.Data)
                {
                    // HashSet.Add returns false for text already seen, so column-0 values A, A, B
                    // produce two entries, A and B. A null column-0 cell throws on ToString.
                    if (seen.Add(item[0].ToString()))
                    {
                        timestamps.Add(item[0]);
                    }
                }
            }

            return timestamps;
        }

        /// <summary>
        /// Flattens one dataframe into one TableMeterData per row, tagged with the frame's title.
        /// GenerateTableRow calls it for every frame each time a chart's table is built.
        /// </summary>
        private static List<TableMeterData> GetMetricData(DataFrame dataframe)
        {
            var dataColumns = dataframe.DataColumns;
            var Id = dataframe.Title;
            var meterData = new List<TableMeterData>();
            foreach (var item in dataframe.Data)
            {
                // Period values start at 0 rather than null, so a record of one period reports 0
                // for the others. GenerateTableRow's per-time Max sees these zeros. As a result, a
                // title that has rows at a time but none of a given period shows 0 there, not a
                // blank.
                double? peakConsumption = 0;
                double? offPeakConsumption = 0;
                double? shoulderConsumption = 0;
                double? peakdemand = 0;
                double? offPeakdemand = 0;
                double? consumption = 0;
                double? demand = 0;
                // Column 1 is read into consumption and column 3 into demand, and they are
                // then assigned to Consumption and Demand in that order. The chart side reads the
                // same columns: column 1 as consumption and column 3 as demand.
                consumption = Convert.ToDouble(item[1]?.ToString());
                demand = Convert.ToDouble(item[3]?.ToString());
                var timestampText = item[0]?.ToString();
                // A null timestamp cell throws a bare Exception before any record is built.
                // DateTime.Parse uses the current culture, so text it cannot read throws
                // FormatException.
                if (timestampText == null) throw new Exception();
                var timestamp = DateTime.Parse(timestampText);
                // The Q_Peak column position is looked up by type for every row. A null flag cell
                // falls through to the default case.
                var metricType = item[
                    GetColumnIndex(dataColumns, DataColumnType.Q_Peak)]?.ToString() ?? string.Empty;
                // Example: a row with flag "1", column 1 = 2.5 and column 3 = 4 yields Consumption
                // 2.5, Demand 4, OffPeakConsumption 2.5, OffPeakDemand 4, and 0 in the peak and
                // shoulder fields.
                switch (metricType)
                {
                    case "0":
                        peakConsumption = Convert.ToDouble(item[1]?.ToString());
                        peakdemand = Convert.ToDouble(item[3]?.ToString());
                        break;
                    case "1":
                        offPeakConsumption = Convert.ToDouble(item[1]?.ToString());
                        offPeakdemand = Convert.ToDouble(item[3]?.ToString());
                        break;
                    // Shoulder rows fill only ShoulderConsumption; there is no shoulder demand
                    // field.
                    case "2":
                        shoulderConsumption = Convert.ToDouble(item[1]?.ToString());
                        break;
                    // Any other flag text leaves every period field at 0, while Consumption and
                    // Demand are still filled from columns 1 and 3.
                    default:
                        break;
                }

                TableMeterData data = new TableMeterData
                {
                    DataId = Id,
                    Timestamp = timestamp,
                    Consumption = consumption,
                    Demand = demand,
                    PeakConsumption = peakConsumption,
                    OffPeakConsumption = offPeakConsumption,
                    ShoulderConsumption = shoulderConsumption,
                    PeakDemand = peakdemand,
                    OffPeakDemand = offPeakdemand
                };
                meterData.Add(data);
            }

            return meterData;
        }

        /// <summary>
        /// Walks each dataframe once and produces one trace per frame in each of seven lists.
        /// Consumption and demand come from the grouped helpers; the period series come from a
        /// per-row switch on the flag.
        /// </summary>
        private static MultiChartDataModel GetMultiChartData(List<DataFrame> dataframes)
        {
            var timestamps = new List<object>();
            IList<ITrace> consumptionChartData = new List<ITrace>();
            IList<ITrace> peakChartData = new List<ITrace>();
            IList<ITrace> offPeakChartData = new List<ITrace>();
            IList<ITrace> shoulderChartData = new List<ITrace>();
            IList<ITrace> demandChartData = new List<ITrace>();
            IList<ITrace> peakDemandChartData = new List<ITrace>();
            IList<ITrace> offPeakDemandChartData = new List<ITrace>();
            var chartData = new MultiChartDataModel();

            // The consumption and demand traces share the x-axis built from the first dataframe
            // only, so an empty list throws here, and other meters line up with these timestamps
            // purely by position.
            timestamps = GetTimesFromDataframe(dataframes[0]);

            // Trace i in every list belongs to dataframe i. Its legend name is the frame's title,
            // so two frames with the same title show two legend entries with the same name.
            foreach (var frame in dataframes)
            {
                var dataColumns = frame.DataColumns;
                var Id = frame.Title;

                // Both lists hold one value per distinct column-0 text of this frame but are
                // plotted at the first frame's times. If the first frame has times T1, T2 and this
                // frame has T2, T3, this frame's sums are drawn at T1 and T2.
                var consumption = GetTotalConsumptionValues(frame);
                var peak = new List<object>();
                var offPeak = new List<object>();
                var shoulder = new List<object>();
                var demand = GetDemand(frame);
                var peakDemand = new List<object>();
                var offPeakDemand = new List<object>();
                // The peak, off-peak and shoulder traces (and their demand) each take the times of
                // their own rows.
                var peakTimes = new List<object>();
                var offPeakTimes = new List<object>();
                var shoulderTimes = new List<object>();
                foreach (var item in frame.Data)
                {
                    // The flag column is found by type on every row, as in GetMetricData.
                    var metricType = item[
                        GetColumnIndex(dataColumns, DataColumnType.Q_Peak)]?.ToString() ?? string.Empty;
                    switch (metricType)
                    {
                        // Period series keep raw cells without summing them. Two rows with the
                        // same time and flag therefore give two values at one x, unlike the
                        // consumption series.
                        case "0":
                            peak.Add(item[1]);
                            peakDemand.Add(item[3]);
                            peakTimes.Add(item[0]);
                            break;
                        case "1":
                            offPeak.Add(item[1]);
                            offPeakDemand.Add(item[3]);
                            offPeakTimes.Add(item[0]);
                            break;
                        case "2":
                            shoulder.Add(item[1]);
                            shoulderTimes.Add(item[0]);
                            break;
                        // An unrecognised flag adds a null at the row's time to peak and off-peak
                        // and their demand, which keeps a gap in those series. Flag "2" adds only
                        // to shoulder.
                        default:
                            peak.Add(null);
                            offPeak.Add(null);
                            peakDemand.Add(null);
                            offPeakDemand.Add(null);
                            peakTimes.Add(item[0]);
                            offPeakTimes.Add(item[0]);
                            break;
                    }
                }

                // Every frame's consumption and demand traces take the same timestamps list object
                // as their X.
                consumptionChartData.Add(new Plotly.Blazor.Traces.Bar
                {
                    X = timestamps,
                    Y = consumption,
                    Name = Id
                });

                peakChartData.Add(new Plotly.Blazor.Traces.Bar
                {
                    X = peakTimes,
                    Y = peak,
                    Name = Id
                });

                offPeakChartData.Add(new Plotly.Blazor.Traces.Bar
                {
                    X = offPeakTimes,
                    Y = offPeak,
                    Name = Id
                });

                shoulderChartData.Add(new Plotly.Blazor.Traces.Bar
                {
                    X = shoulderTimes,
                    Y = shoulder,
                    Name = Id
                });

                // Demand is drawn as lines (Scatter with Mode Lines), and its Y values are the
                // JsonElement maxima from GetDemand.
                demandChartData.Add(new Plotly.Blazor.Traces.Scatter
                {
                    X = timestamps,
                    Y = demand,
                    Mode = ModeFlag.Lines,
                    Name = Id,
                });

                peakDemandChartData.Add(new Plotly.Blazor.Traces.Scatter
                {
                    X = peakTimes,
                    Y = peakDemand,
                    Mode = ModeFlag.Lines,
                    Name = Id,
                });

                offPeakDemandChartData.Add(new Plotly.Blazor.Traces.Scatter
                {
                    X = offPeakTimes,
                    Y = offPeakDemand,
                    Mode = ModeFlag.Lines,
                    Name = Id,
                });
            }

            chartData.ConsumptionChartData = consumptionChartData;
            chartData.PeakChartData = peakChartData;
            chartData.OffPeakChartData = offPeakChartData;
            chartData.ShoulderChartData = shoulderChartData;
            chartData.DemandChartData = demandChartData;
            chartData.PeakDemandChartData = peakDemandChartData;
            chartData.OffPeakDemandChartData = offPeakDemandChartData;

            return chartData;
        }


        /// <summary>
        /// Unlike GetTotalConsumptionValues, this parses column 0 as a DateTime and sorts by
        /// DayConsumption's day member before grouping on it, so groups come out in ascending
        /// order. Each group's column-1 sum is rounded to three decimals, so 1.2341 + 2 gives
        /// 3.234. Values are boxed doubles, not JsonElements. A null consumption cell counts as 0,
        /// and a null timestamp fails the parse.
        /// </summary>
        public static List<object> GetTotalConsumption(DataFrame dataframe)
        {
            return (from d in dataframe.Data.Select(x => new
                    DayConsumption(DateTime.Parse(x[0]?.ToString() ?? string.Empty),
                        Convert.ToDouble(x[1]?.ToString()))).OrderBy(x => x.day).ToList()
                group d by d.day
                into g
                select Math.Round(g.Sum(x => x.consumption), 3)).Select(x => (object)x).ToList();
        }


        /// <summary>
        /// Returns one demand value per distinct column-0 text: the largest column-3 value in that
        /// group. The value is formatted with the invariant culture and parsed as JSON, so each
        /// result is a JsonElement number.
        /// </summary>
        public static List<object> GetDemand(DataFrame dataframe)
        {
            var demandvalues = new List<object>();
            // GroupBy keeps groups in order of first appearance, the same order
            // GetTimesFromDataframe yields. That shared order is what lets these values sit at
            // those timestamps by position.
            var grouped = dataframe.Data.GroupBy(item => item[0].ToString());

            foreach (var group in grouped.Select(group => JsonDocument.Parse(group.Max(item =>
                         {
                             // A row counts only when column 3 is non-null and column 1 is a
                             // JsonElement; any other row adds 0.0 to the max. Example: a group
                             // with column-3 values 4.2 and 7.1 gives 7.1.
                             if (item[3] != null && item[1] is JsonElement)
                             {
                                 return double.Parse(item[3]?.ToString());
                             }

                             return 0.0;
                         }).ToString(CultureInfo.InvariantCulture))
                         .RootElement).ToArray())
            {
                demandvalues.Add(group);
            }

            return demandvalues;
        }

        /// <summary>
        /// Returns one value per distinct column-0 text, in the same first-seen order as
        /// GetTimesFromDataframe. Each value is the sum of column 1 over the group's rows, as a
        /// JsonElement.
        /// </summary>
        private static List<object> GetTotalConsumptionValues(DataFrame dataframe)
        {
            var consumptionvalues = new List<object>();

            var grouped = dataframe.Data.GroupBy(item => item[0].ToString());

            foreach (var group in grouped.Select(group =>
                     {
                         // Only JsonElement cells are parsed; any other cell adds 0. Column-1
                         // values 1.5 and 2.25 in one group sum to 3.75.
                         var groupSum = group.Sum(item =>
                         {
                             if (item[1] is JsonElement)
                             {
                                 return double.Parse(item[1]?.ToString());
                             }

                             return 0;
                         });
                         // The sum is formatted with the invariant culture before it is parsed as
                         // JSON, so the text is always a valid JSON number.
                         return JsonDocument.Parse(groupSum.ToString(CultureInfo.InvariantCulture)
                             ).RootElement;
                     })
                         .ToArray())
            {
                consumptionvalues.Add(group);
            }

            return consumptionvalues;
        }

        /// <summary>
        /// A null list yields no headings at all, not even the time column. Otherwise every frame's
        /// title follows in order, duplicates included, so frames titled A and B give timestamp, A,
        /// B.
        /// </summary>
        public static List<string> GenerateTableHeading(List<DataFrame> dataFrames)
        {
            var tableHeadings = new List<string>();
            if (dataFrames != null)
            {
                tableHeadings.Add(DataColumnType.timestamp.ToString()); // Add timestamp heading for first column
                foreach (var dataFrame in dataFrames)
                {
                    var heading = dataFrame.Title;
                    tableHeadings.Add(heading);
                }
            }

            return tableHeadings;
        }

        /// <summary>
        /// Pivots all records into one row per distinct timestamp: a date cell, then one cell per
        /// distinct title. These cells line up with GenerateTableHeading's columns only when titles
        /// are distinct. Each cell scans the whole record list, so the work grows with timestamps
        /// times titles times rows.
        /// </summary>
        public static List<List<string>> GenerateTableRow(List<DataFrame> dataFrames, ChartType metric)
        {
            var TableMeterData = new List<TableMeterData>();
            foreach (var dataFrame in dataFrames)
            {
                TableMeterData.AddRange(GetMetricData(dataFrame));
            }

            var rows = new List<List<string>>();
            // Distinct keeps the first-seen order of titles, so frames that share a title merge
            // into one column. Their records are then summed or maxed together.
            var dataids =
                TableMeterData.Select(x => x.DataId).Distinct().ToList(); // Getting unique FRMP_NMI
            // Timestamps are DateTime values compared exactly and kept in first-seen order across
            // all frames, not sorted. A time found only in a later frame still gets a row. Two
            // times on the same day give two rows with the same date text.
            var timestamps = TableMeterData.Select(x => x.Timestamp).Distinct().ToList(); //Unique Timestamps
            foreach (var timestamp in timestamps)
            {
                var row = new List<string>();
                // The date cell shows day, month and four-digit year separated by dashes, and
                // drops the time of day.
                var dateformatted = timestamp.ToString("dd-MM-yyyy");
                row.Add(dateformatted);
                foreach (var nmi in dataids)
                {
                    switch (metric)
                    {
                        // Consumption sums every record of this title at the timestamp, so a peak
                        // row of 2 and an off-peak row of 3 give 5. Summing nullable doubles gives
                        // 0 when nothing matches, so a title with no record at this time shows 0.
                        case ChartType.Consumption:
                            var consumption = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.Consumption).Sum();
                            row.Add(Convert.ToString(consumption.GetValueOrDefault()) ?? string.Empty);
                            break;
                        // Demand takes the largest value. Max over nullable doubles returns null
                        // when nothing matches, and GetValueOrDefault turns that null into 0.
                        case ChartType.Demand:
                            var demand = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.Demand).Max();
                            row.Add(Convert.ToString(demand.GetValueOrDefault()) ?? string.Empty);
                            break;
                        // Period cells keep the nullable result: with no record at this time Max
                        // gives null, and Convert.ToString of that null gives an empty cell. A
                        // record of another period contributes 0, so with peak 2 and off-peak 3 at
                        // one time this cell shows 2.
                        case ChartType.Peak:
                            var peak = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.PeakConsumption).Max();
                            row.Add(Convert.ToString(peak) ?? string.Empty);
                            break;
                        case ChartType.OffPeak:
                            var offPeak = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.OffPeakConsumption).Max();
                            row.Add(Convert.ToString(offPeak) ?? string.Empty);
                            break;
                        case ChartType.PeakDemand:
                            var peakDemand = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.PeakDemand).Max();
                            row.Add(Convert.ToString(peakDemand) ?? string.Empty);
                            break;
                        case ChartType.OffPeakDemand:
                            var offPeakDemand = (from data in TableMeterData
                                where data.DataId == nmi && data.Timestamp == timestamp
                                select data.OffPeakDemand).Max();
                            row.Add(Convert.ToString(offPeakDemand) ?? string.Empty);
                            break;
                    }
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// One record per source row. The flag-selected period fields hold that row's values and
        /// the other period fields hold 0, while Consumption and Demand hold columns 1 and 3 for
        /// every row. DataId is the dataframe title, used as the table's column key.
        /// </summary>
        private class TableMeterData
        {
            public string DataId { get; set; }
            public DateTime Timestamp { get; set; }
            public double? Consumption { get; set; }
            public double? PeakConsumption { get; set; }
            public double? OffPeakConsumption { get; set; }
            public double? ShoulderConsumption { get; set; }
            public double? Demand { get; set; }
            public double? PeakDemand { get; set; }
            public double? OffPeakDemand { get; set; }
        }
    }
}
