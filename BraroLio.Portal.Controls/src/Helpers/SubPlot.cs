/*
 * Turns one query's rows into Plotly traces and merges this subplot's axes, legend, range controls
 * and max/min marker lines into a layout that other subplots share. Chained setters record the
 * query, the column names, the axis numbers and the style, and each returns the same instance.
 * GetPlotlyChart then calls Validate, builds traces through CreateTraces and CreateTrace, and
 * adjusts the layout entries picked by the axis numbers. Rows come lazily from the parent
 * ChartRenderer through DataResult and stay cached until Reset. The max/min helpers and the
 * date-axis helpers read the cached rows and the built Traces, so they only give results after
 * CreateTraces has run.
 */
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.BarLib;
using Plotly.Blazor.Traces.ScatterGlLib;
using Plotly.Blazor.Traces.ScatterGlLib.LineLib;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using ShapeEnum = Plotly.Blazor.Traces.ScatterLib.LineLib.ShapeEnum;
using LayoutLibXAxis = Plotly.Blazor.LayoutLib.XAxis;
using LayoutLibYAxis = Plotly.Blazor.LayoutLib.YAxis;
using XAxis = Plotly.Blazor.LayoutLib.XAxis;
using YAxis = Plotly.Blazor.LayoutLib.YAxis;
using XAnchorEnum = Plotly.Blazor.LayoutLib.AnnotationLib.XAnchorEnum;
using YAnchorEnum = Plotly.Blazor.LayoutLib.AnnotationLib.YAnchorEnum;
using ShapeLib = Plotly.Blazor.LayoutLib.ShapeLib;
using ButtonLib = Plotly.Blazor.LayoutLib.XAxisLib.RangeSelectorLib.ButtonLib;
using ScatterGlLib = Plotly.Blazor.Traces.ScatterGlLib;
using Plotly.Blazor.LayoutLib.XAxisLib;
using Plotly.Blazor.LayoutLib.YAxisLib;
using BraroLio.Common.Enums;
using System.Drawing;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.XAxisLib.RangeSelectorLib;
using Plotly.Blazor.LayoutLib.XAxisLib.RangeSelectorLib.ButtonLib;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Common;
using BraroLio.Common.Extensions;
using Microsoft.AspNetCore.Components.Forms;

namespace BraroLio.Portal.Controls.Helpers
{
    /// <summary>
    /// Most setters ignore null or empty input and keep the earlier value, so optional settings can
    /// be passed straight through without checks.
    /// </summary>
    public class SubPlot
    {
        /// <summary>
        /// Axis numbers start at 1. GetXAxis and GetYAxis turn 1 into "x"/"y" and any other n into
        /// "xn"/"yn", and GetPlotlyChart pads the layout axis lists so that index n-1 exists.
        /// </summary>
        internal int XAxisNum { get; private set; } = 1;
        internal int YAxisNum { get; private set; } = 1;
        internal int ChartNum { get; private set; } = 1;
        /// <summary>
        /// Index, starting at 1, into layout.Legend. Nothing in this class changes it from 1.
        /// </summary>
        internal int LegendNum { get; private set; } = 1;
        /// <summary>
        /// Chooses the trace kind in CreateTrace, and whether GetPlotlyChart sets the layout's bar
        /// mode to stack.
        /// </summary>
        private readonly PlotChartType ChartType;
        /// <summary>
        /// XAxisFrom, YAxisFrom and SeriesFrom are column names. They are resolved against
        /// DataResult by the column-number properties.
        /// </summary>
        private string XAxisFrom;
        string XAxisTitle;
        string YAxisFrom;
        string YAxisTitle;

        /// <summary>
        /// Side, overlaying and anchor are written only to a y axis that GetPlotlyChart itself
        /// appends at YAxisNum. An axis that already exists keeps its own settings.
        /// </summary>
        private string YAxisSide { get; set; } = "left";
        private string YAxisOverlaying { get; set; }
        private string YAxisAnchor { get; set; } = "x";
        string SeriesFrom;
        string SeriesTitle;
        /// <summary>
        /// When set, bars use stack mode, area scatter traces share a stack group, and the max/min
        /// lines use per-x sums instead of single rows.
        /// </summary>
        bool StackSeries;
        /// <summary>
        /// Name of the query handed to the parent renderer. Scatter traces also use it as their
        /// stack group.
        /// </summary>
        string Query;
        /// <summary>
        /// Besides adding the slider, this keeps large traces on plain Scatter rather than
        /// ScatterGl.
        /// </summary>
        bool RangeSlider;
        bool ShowTraceId;
        readonly ChartRenderer ParentChartRenderer;
        /// <summary>
        /// Null means spline. See GetLineShape.
        /// </summary>
        string? _LineShape = null;

        /// <summary>
        /// YRange sets these three together. The range is applied only when YRangeset is true.
        /// </summary>
        bool YRangeset = false;
        decimal? FromYRange = null;
        decimal? ToYRange = null;
        /// <summary>
        /// A marker line at the data's maximum or minimum. Horizontal lines span the plot width at
        /// that y value. Vertical lines span the height at that x value. Position only chooses how
        /// the text annotation is anchored.
        /// </summary>
        internal record Line(bool Horizontal = true, LineTypes LineType = LineTypes.Maximum,
                               string Color = "red", decimal Width = 0.5m, string Style = "dotted",
                             decimal Opacity = 0.5m, string Position = "top right")
        {
            /// <summary>
            /// Matching ignores case, so "Top Left" gives Left. Plain "top" and "bottom" centre the
            /// text, and any unknown position falls back to Right.
            /// </summary>
            public XAnchorEnum XAnchor()
            {
                var default_ = XAnchorEnum.Right;

                switch (Position.ToLower())
                {
                    case "top": return XAnchorEnum.Center;
                    case "top right": return XAnchorEnum.Right;
                    case "top left": return XAnchorEnum.Left;
                    case "bottom": return XAnchorEnum.Center;
                    case "bottom right": return XAnchorEnum.Right;
                    case "bottom left": return XAnchorEnum.Left;
                    default: return default_;
                }
            }
            /// <summary>
            /// Every "top…" position gives Top and every "bottom…" position gives Bottom. Anything
            /// else, such as "middle", gives Middle.
            /// </summary>
            public YAnchorEnum YAnchor()
            {
                var default_ = YAnchorEnum.Middle;

                switch (Position.ToLower())
                {
                    case "top": return YAnchorEnum.Top;
                    case "top right": return YAnchorEnum.Top;
                    case "top left": return YAnchorEnum.Top;
                    case "bottom": return YAnchorEnum.Bottom;
                    case "bottom right": return YAnchorEnum.Bottom;
                    case "bottom left": return YAnchorEnum.Bottom;
                    default: return default_;
                }
            }
        }
        /// <summary>
        /// GetPlotlyChart draws these in insertion order. Each line adds one shape and one
        /// annotation.
        /// </summary>
        internal List<Line> Lines = new List<Line>();

        /// <summary>
        /// Copied as the hover template onto every trace CreateTrace builds. Empty by default.
        /// </summary>
        string _traceHoverTemplate = string.Empty;
        /// <summary>
        /// Appended to trace names as "name - id" only after ShowSeriesId has been called.
        /// </summary>
        string TraceId = string.Empty;
        /// <summary>
        /// Category tick values for a date axis shown as categories. In compare charts it is seeded
        /// from the axis's existing TickVals.
        /// </summary>
        List<object> dateList = new List<object>();
        /// <summary>
        /// CreateTrace appends to this list and Reset leaves it as it is. CategoryDateAxis,
        /// ValuesAxis and the fill choice for scatter traces all read it.
        /// </summary>
        internal List<ITrace> Traces = new List<ITrace>();

        public SubPlot(ChartRenderer parent, PlotChartType chartType)
        {
            ParentChartRenderer = parent;
            ChartType = chartType;
        }
        /// <summary>
        /// The Set… methods that take a string leave the field unchanged when given null or an
        /// empty string.
        /// </summary>
        public SubPlot SetXAxisFrom(string ds) { if (string.IsNullOrEmpty(ds)) { return this; } XAxisFrom = ds; return this; }
        public SubPlot SetTraceHoverTemplate(string ds) { if (string.IsNullOrEmpty(ds)) { return this; } _traceHoverTemplate = ds; return this; }
        public SubPlot SetXTitle(string title) { if (string.IsNullOrEmpty(title)) { return this; } XAxisTitle = title; return this; }
        public SubPlot SetYAxisSide(string side) { if (string.IsNullOrEmpty(side)) { return this; } YAxisSide = side; return this; }
        public SubPlot SetYAxisOverlaying(string overlaying) { if (string.IsNullOrEmpty(overlaying)) { return this; } YAxisOverlaying = overlaying; return this; }
        public SubPlot SetYAxisFrom(string ds) { if (string.IsNullOrEmpty(ds)) { return this; } YAxisFrom = ds; return this; }
        public SubPlot SetYAxisAnchor(string anchor) { if (string.IsNullOrEmpty(anchor)) { return this; } YAxisAnchor = anchor; return this; }
        public SubPlot LineShape(string ls) { if (string.IsNullOrEmpty(ls)) { return this; } _LineShape = ls; return this; }
        /// <summary>
        /// Trims and lowercases the text before matching, so " HV " gives Hv. Null or unknown text
        /// gives Spline.
        /// </summary>
        ShapeEnum GetLineShape()
        {
            if (_LineShape == null) { return ShapeEnum.Spline; }
            switch (_LineShape.ToLower().Trim())
            {
                case "linear": return ShapeEnum.Linear;
                case "spline": return ShapeEnum.Spline;
                case "hv": return ShapeEnum.Hv;
                case "vh": return ShapeEnum.Vh;
                case "hvh": return ShapeEnum.Hvh;
                case "vhv": return ShapeEnum.Vhv;
                default: return ShapeEnum.Spline;
            }
        }
        /// <summary>
        /// Matching ignores case, and unknown text gives Left. The argument must not be null; the
        /// YAxisSide field starts as "left" and its setter ignores null.
        /// </summary>
        Plotly.Blazor.LayoutLib.YAxisLib.SideEnum GetYAxisSide(string side)
        {
            switch (side.ToLower())
            {
                case "left": return Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Left;
                case "right": return Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Right;
                case "top": return Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Top;
                case "bottom": return Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Bottom;
                default: return Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Left;
            }
        }
        /// <summary>
        /// Converts the scatter shape to the ScatterGl enum. Spline and any unmatched value become
        /// Linear here.
        /// </summary>
        Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum GetLineShapeGL()
        {
            switch (GetLineShape())
            {
                case ShapeEnum.Linear: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Linear;
                case ShapeEnum.Spline: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Linear;
                case ShapeEnum.Hv: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Hv;
                case ShapeEnum.Vh: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Vh;
                case ShapeEnum.Hvh: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Hvh;
                case ShapeEnum.Vhv: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Vhv;
                default: return Plotly.Blazor.Traces.ScatterGlLib.LineLib.ShapeEnum.Linear;
            }
        }
        public SubPlot SetYTitle(string s) { if (string.IsNullOrEmpty(s)) { return this; } YAxisTitle = s; return this; }
        /// <summary>
        /// Turning the slider on also makes CreateTrace use plain Scatter traces even above 10000
        /// points.
        /// </summary>
        public SubPlot WithRangeSlider(bool on = true)
        {
            RangeSlider = on;
            return this;
        }
        /// <summary>
        /// Unlike the other setters, an empty value still clears SeriesFrom when no series column
        /// is set yet. HasSeries treats empty or whitespace as "no series" anyway.
        /// </summary>
        public SubPlot SetSeriesFrom(string ds) { if (string.IsNullOrEmpty(ds) && !string.IsNullOrEmpty(SeriesFrom)) { return this; } SeriesFrom = ds; return this; }
        /// <summary>
        /// The match is exact and case-sensitive. Any value other than "StackedColumn", null
        /// included, turns stacking off.
        /// </summary>
        public SubPlot SetStacked(string ds)
        {
            StackSeries = false;
            if (ds == "StackedColumn") { StackSeries = true; }
            return this;
        }
        public SubPlot SetSeriesTitle(string s) { if (string.IsNullOrEmpty(s)) { return this; } SeriesTitle = s; return this; }
        public SubPlot Stacked() { StackSeries = true; return this; }
        public SubPlot SetSeriesId(string s) { if (string.IsNullOrEmpty(s)) { return this; } TraceId = s; return this; }
        public SubPlot ShowSeriesId() { ShowTraceId = true; return this; }
        public SubPlot NotStacked() { StackSeries = false; return this; }
        /// <summary>
        /// The query is trimmed, so a null query throws here instead of in Validate.
        /// </summary>
        public SubPlot FromQuery(string query) { Query = query.Trim(); return this; }

        /// <summary>
        /// Accepts 1 to 10 inclusive; 0 and 11 throw.
        /// </summary>
        public SubPlot OnYAxis(int yAxis)
        {
            if (yAxis < 1) { throw new InvalidOperationException($"YAxis must be greater than 0"); }
            if (yAxis > 10) { throw new InvalidOperationException($"YAxis must be less than 10"); }
            YAxisNum = yAxis;
            return this;
        }
        /// <summary>
        /// Only a lower bound is checked here; GetPlotlyChart pads layout.XAxis to whatever number
        /// is given.
        /// </summary>
        public SubPlot OnXAxis(int xAxis)
        {
            if (xAxis < 1) { throw new InvalidOperationException($"YAxis must be greater than 0"); }
            XAxisNum = xAxis;
            return this;
        }
        /// <summary>
        /// From must be strictly below to, so equal bounds throw.
        /// </summary>
        public SubPlot YRange(decimal fromYRange, decimal toYRange)
        {
            if (fromYRange >= toYRange) { throw new ArgumentException("fromYRange should be less than toYRange"); }
            YRangeset = true;
            FromYRange = fromYRange;
            ToYRange = toYRange;
            return this;
        }

        /// <summary>
        /// Copies the attribute values into a horizontal Line. AddVerticalLine does the same with
        /// Horizontal set to false.
        /// </summary>
        public SubPlot AddHorizontalLine(BraroLio.Portal.Model.Models.DataServices.SubPlotLineAttributes attributes)
        {
            Lines.Add(new SubPlot.Line(true, attributes.lineTypes, attributes.color, attributes.width, attributes.style, attributes.opacity, attributes.position));
            return this;
        }

        public SubPlot AddVerticalLine(BraroLio.Portal.Model.Models.DataServices.SubPlotLineAttributes attribute)
        {
            Lines.Add(new SubPlot.Line(false, attribute.lineTypes, attribute.color, attribute.width, attribute.style, attribute.opacity, attribute.position));
            return this;
        }

        /// <summary>
        /// The column checks read the column-number properties, so validation triggers the
        /// DataResult fetch through the parent renderer. A missing column shows up as a negative
        /// index.
        /// </summary>
        internal void Validate()
        {
            if (string.IsNullOrEmpty(YAxisFrom)) { throw new InvalidOperationException("YAxisFrom is required"); }
            if (string.IsNullOrEmpty(Query)) { throw new InvalidOperationException("Query is required"); }
            if (XColumNumber < 0) { throw new InvalidOperationException($"XAxisFrom not found in the data [{Query}.{SeriesFrom}]"); }
            if (YColumNumber < 0) { throw new InvalidOperationException($"YAxisFrom not found in the data [{Query}.{YAxisFrom}]"); }
            if (HasSeries)
            {
                if (SeriesColNumber < 0) { throw new InvalidOperationException($"SeriesFrom not found in the data [{Query}.{SeriesFrom}]"); }
            }
        }
        /// <summary>
        /// Drops only the cached rows, so the next DataResult access asks the parent renderer
        /// again.
        /// </summary>
        internal void Reset()
        {
            _dataResult = null;
        }

        DataResult? _dataResult;
        /// <summary>
        /// Fetched once through the parent renderer, then served from _dataResult. A null Query
        /// throws here; an empty one has already been rejected by Validate during normal chart
        /// building.
        /// </summary>
        internal DataResult DataResult
        {
            get
            {
                if (_dataResult != null) { return _dataResult; }
                if (Query == null) { throw new InvalidDataException("Dataresult not available as query is null"); }
                _dataResult = ParentChartRenderer.GetDataResult(Query);
                return _dataResult;
            }
        }

        /// <summary>
        /// Each access looks the column up again in DataResult. A name that is not found yields a
        /// negative index, and a null name is looked up as an empty string.
        /// </summary>
        internal int XColumNumber => DataResult.GetDataColumnIndex(XAxisFrom ?? string.Empty);
        public int YColumNumber => DataResult.GetDataColumnIndex(YAxisFrom ?? string.Empty);
        public int SeriesColNumber => DataResult.GetDataColumnIndex(SeriesFrom ?? string.Empty);
        /// <summary>
        /// Null when the column was not found. The IsCategory… checks below rely on this null.
        /// </summary>
        internal DataColumn? XCol => XColumNumber >= 0 ? DataResult.Columns[XColumNumber] : null;
        internal DataColumn? YCol => YColumNumber >= 0 ? DataResult.Columns[YColumNumber] : null;
        internal DataColumn? SeriesCol => SeriesColNumber >= 0 ? DataResult.Columns[SeriesColNumber] : null;

        /// <summary>
        /// Reads the first trace's X values as dates. It returns an empty array when the x axis is
        /// not a date axis or no trace exists yet, so it needs CreateTraces to have run.
        /// </summary>
        internal DateTime[] CategoryDateAxis()
        {
            if (!IsCategoryDateAxis) { return Array.Empty<DateTime>(); }
            if (Traces.Count == 0) { return Array.Empty<DateTime>(); }
            var trace = Traces[0];
            if (trace is Bar bar) { return bar.X.Select(x => Convert.ToDateTime(x)).ToArray(); }
            if (trace is Scatter scatter) { return scatter.X.Select(x => Convert.ToDateTime(x)).ToArray(); }
            if (trace is ScatterGl scatterGL) { return scatterGL.X.Select(x => Convert.ToDateTime(x)).ToArray(); }

            return Array.Empty<DateTime>();
        }

        /// <summary>
        /// Returns the Y values of the trace at traceNumber converted to decimals. An index past
        /// the last trace gives an empty array.
        /// </summary>
        internal decimal[] ValuesAxis(int traceNumber = 0)
        {
            if (Traces.Count <= traceNumber) { return Array.Empty<decimal>(); }
            var trace = Traces[traceNumber];
            if (trace is Bar bar) { return bar.Y.Select(y => Convert.ToDecimal(y)).ToArray(); }
            if (trace is Scatter scatter) { return scatter.Y.Select(y => Convert.ToDecimal(y)).ToArray(); }
            if (trace is ScatterGl scatterGL) { return scatterGL.Y.Select(y => Convert.ToDecimal(y)).ToArray(); }
            return Array.Empty<decimal>();
        }

        internal string[] CategoryStringAxis { get; private set; }
        internal decimal[] CategoryDecimalAxis { get; private set; }
        /// <summary>
        /// The date check comes first. A column that is both date and numeric counts as a date
        /// axis. A string axis is the fallback, including when XCol is null.
        /// </summary>
        internal bool IsCategoryDateAxis => XCol?.Analysis?.IsDateTime == true;
        internal bool IsCategoryStringAxis => !IsCategoryDateAxis && !IsCategoryDecimalAxis;
        internal bool IsCategoryDecimalAxis => IsCategoryDateAxis == false && XCol?.Analysis?.IsNumeric == true;

        /// <summary>
        /// Distinct values of the series column in sorted order. Without a series column it returns
        /// an empty array and never touches the data.
        /// </summary>
        internal string[] SeriesValues
        {
            get { return HasSeries == false ? Array.Empty<string>() : DataResult.GetColAsUniqueValues(SeriesColNumber).Order().ToArray(); }
        }

        /// <summary>
        /// Whitespace-only names count as "no series".
        /// </summary>
        internal bool HasSeries => !string.IsNullOrWhiteSpace(SeriesFrom);

        internal decimal?[] ValueAxis { get; private set; }
        internal int NumTrace => Traces.Count;
        /// <summary>
        /// For example, XAxisNum 3 gives "x3". Values of 1 or below give "x".
        /// </summary>
        internal string GetXAxis() { if (XAxisNum <= 1) { return "x"; } return $"x{XAxisNum}"; }
        internal string GetYAxis() { if (YAxisNum <= 1) { return $"y"; } return $"y{YAxisNum}"; }
        /// <summary>
        /// Appends this subplot's traces to data and edits the shared layout in place. Axis, legend
        /// and range settings only fill entries that are still unset, so when several subplots
        /// share an axis, the first one to set a value keeps it.
        /// </summary>
        internal void GetPlotlyChart(ChartRenderer chartRenderer, ref Config config, ref Layout layout, ref List<ITrace> data, DataViewConfiguration _DataViewConfig)
        {
            // Counts for the range-selector buttons: one week in days, then 1, 3 and 6 months.
            const int idx_threeMonths = 3;
            const int idx_oneMonth = 1;
            const int idx_oneWeek = 7;
            const int idx_sixMonth = 6;

            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Start();

            Console.WriteLine($"Start subplot GetPlotlyChart {stopwatch.Elapsed}");
            // Validate must come first, because CreateTraces indexes rows with the column numbers
            // and would fail on a negative index.
            Validate();
            Console.WriteLine($"GetPlotlyChart create Traces  subplot GetPlotlyChart {stopwatch.Elapsed}");
            CreateTraces();
            foreach (Plotly.Blazor.ITrace t in Traces) { data.Add(t); }
            Console.WriteLine($"subplot start chert type  {stopwatch.Elapsed}");
            switch (ChartType)
            {
                case PlotChartType.Bar:
                    // Stack mode is set on the whole layout, so it affects every bar trace in the
                    // chart, not only this subplot's.
                    if (StackSeries)
                    {
                        layout.BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Stack;
                    }
                    break;

                case PlotChartType.Spline:
                    break;
                case PlotChartType.Scatter:
                    break;
            }
            Console.WriteLine($"subplot end  chert type  {stopwatch.Elapsed}");
            // Pads layout.XAxis with empty axes so that index XAxisNum-1 exists; with XAxisNum 3
            // and one axis present, two are added.
            layout.XAxis ??= new List<LayoutLibXAxis>();
            while (layout.XAxis.Count < XAxisNum) { layout.XAxis.Add(new LayoutLibXAxis()); }
            // The tick format is applied to every x axis in the layout, including those of other
            // subplots. "day" and "week" show day-month-year, "month" and any unknown interval
            // show month-year, and the listed minute or hour intervals add hours and minutes.
            foreach (XAxis axis in layout.XAxis)
            {
                if (!string.IsNullOrEmpty(_DataViewConfig.Interval))
                {
                    switch (_DataViewConfig.Interval.ToLower())
                    {
                        case "day":
                        case "week":
                            axis.TickFormat = "%d-%b-%y"; break;
                        case "month":
                            axis.TickFormat = "%b-%y"; break;
                        case "hour":
                        case "30 minutes":
                        case "15 minutes":
                        case "5 minutes":
                            axis.TickFormat = "%d-%b-%y %H:%M"; break;
                        default:
                            axis.TickFormat = "%b-%y"; break;
                    }

                }
            }
            layout.YAxis ??= new List<LayoutLibYAxis>();
            // Axes are added one at a time. Only the axis that brings the count to YAxisNum gets
            // this subplot's overlaying, side and anchor; the padding axes before it stay empty.
            while (layout.YAxis.Count < YAxisNum) { layout.YAxis.Add(new LayoutLibYAxis()); if (layout.YAxis.Count == YAxisNum) { layout.YAxis[YAxisNum - 1].Overlaying = YAxisOverlaying; layout.YAxis[YAxisNum - 1].Side = GetYAxisSide(YAxisSide); layout.YAxis[YAxisNum - 1].Anchor = YAxisAnchor; } }
            // A title is written only when the axis has none, so an earlier subplot's title on the
            // same axis wins.
            if (XAxisTitle != null) { if (layout.XAxis[XAxisNum - 1].Title == null) { layout.XAxis[XAxisNum - 1].Title = new(){ Text = XAxisTitle, }; } }
            if (YAxisTitle != null) { if (layout.YAxis[YAxisNum - 1].Title == null) { layout.YAxis[YAxisNum - 1].Title = new() { Text = YAxisTitle }; } }
            if (IsCategoryDateAxis)
            {
                // Month intervals, and day intervals covering fewer than 7 days, show dates as
                // evenly spaced categories rather than on a time scale. For example, "Day" with
                // DurationInDays 5 takes this branch, while "Day" with 30 days gets a date axis.
                if (!string.IsNullOrEmpty(_DataViewConfig.Interval) && (_DataViewConfig.Interval.ToLower().Contains("month") || (_DataViewConfig.Interval.ToLower().Contains("day") && _DataViewConfig.DurationInDays < 7)))
                {
                    layout.XAxis[XAxisNum - 1].Type = Plotly.Blazor.LayoutLib.XAxisLib.TypeEnum.Category;

                    //Set the tick value to match the data values.
                    string xAxisName = this.XAxisFrom;
                    // The column name is matched ignoring case. If it is not found, the first
                    // column is used for the tick values.
                    int readDateTimeIndex = DataResult.Columns.FindIndex(cl => cl.Name.ToLower() == xAxisName?.ToLower());
                    if (readDateTimeIndex == -1)
                    {
                        readDateTimeIndex = 0;
                    }
                    // GroupBy keeps groups in order of first appearance, so the tick values follow
                    // the row order, with duplicate dates collapsed.
                    var g = DataResult.Data.GroupBy(x => x[readDateTimeIndex]).ToList();
                    string _chartTitle = _DataViewConfig.Display?.Title?.ToLower() ?? "";
                    // dateList is rebuilt for each chart. When the title contains "compare", dates
                    // already on this x axis from earlier subplots are kept and new ones appended,
                    // so compared charts share one category axis.
                    if (!_chartTitle.Contains("compare") || (_chartTitle.Contains("compare") && dateList.Count == 0))
                    {
                        dateList = new List<object>();
                    }
                    // In compare charts the axis's existing tick values go in first, and this
                    // subplot's dates are added after them only when they are not already present.
                    if (_chartTitle.Contains("compare") && dateList.Count == 0 && layout.XAxis[XAxisNum - 1].TickVals != null) { dateList.AddRange(layout.XAxis[XAxisNum - 1].TickVals); }
                    // Tick text and values are reassigned on every group. After the loop they
                    // cover the whole dateList. A null date key is skipped, and a non-date value
                    // gets null tick text.
                    foreach (var gvalue in g)
                    {
                        if (gvalue.Key != null && !dateList.Contains(gvalue.Key))
                        {
                            dateList.Add(gvalue.Key);
                        }
                        // Short day ranges label ticks as day-month-year. Longer ones, including
                        // month intervals, label them as month-year.
                        if (_DataViewConfig.Interval.ToLower().Contains("day") && _DataViewConfig.DurationInDays<7)
                        {
                            List<object> tickText = dateList.Select(date => date is DateTime ? ((DateTime)date).ToString("dd-MMM-yy") : null).Cast<object>().ToList();
                            layout.XAxis[XAxisNum - 1].TickText = tickText;
                        }


                        else
                        {
                            List<object> tickText = dateList.Select(date => date is DateTime ? ((DateTime)date).ToString("MMM-yy") : null).Cast<object>().ToList();

                            layout.XAxis[XAxisNum - 1].TickText = tickText;
                        }

                        // Array mode makes Plotly place ticks exactly at TickVals and label them
                        // with the matching TickText entries.
                        layout.XAxis[XAxisNum - 1].TickMode = Plotly.Blazor.LayoutLib.XAxisLib.TickModeEnum.Array;
                        layout.XAxis[XAxisNum - 1].TickVals = dateList.ToList();
                        
                    }


                }
                else
                {
                    // Any other interval, or no interval at all, keeps a real date axis.
                    layout.XAxis[XAxisNum - 1].Type = Plotly.Blazor.LayoutLib.XAxisLib.TypeEnum.Date;
                }
            }
            else if (IsCategoryDecimalAxis)
            {

                // Numeric x values get a continuous linear axis; anything that is neither date nor
                // numeric is treated as categories.
                layout.XAxis[XAxisNum - 1].Type = Plotly.Blazor.LayoutLib.XAxisLib.TypeEnum.Linear;
            }
            else
            {
                layout.XAxis[XAxisNum - 1].Type = Plotly.Blazor.LayoutLib.XAxisLib.TypeEnum.Category;
            }

            // Pads the legend list to LegendNum. The first subplot to reach an untitled legend
            // names it after its series title, or leaves it blank, and turns the legend on.
            layout.Legend ??= new List<Legend>();
            while (layout.Legend.Count < LegendNum) { layout.Legend.Add(new()); }
            if (layout.Legend[LegendNum - 1].Title == null) { layout.Legend[LegendNum - 1].Title = new() { Text = SeriesTitle ?? "" }; layout.ShowLegend = true; }
            // The slider and buttons are added only for date axes whose first trace has more than
            // 365 points, and only when this axis has no slider yet.
            if (RangeSlider && layout.XAxis[XAxisNum - 1].RangeSlider == null)
            {
                //No range slider for data points less than [X]
                if (CategoryDateAxis().Length > 365)
                {
                    //Create more buttons to slice the data.
                    var dateMax = CategoryDateAxis().Max().Date;
                    // The day after the latest date is used as the right edge, so the last day is
                    // fully visible. For example, 400 consecutive daily points give numDays 400.
                    var maxRangeSelector = dateMax.AddDays(1);
                    var dateMin = CategoryDateAxis().Min().Date;
                    int numDays = (maxRangeSelector - dateMin).Days;
                    if (numDays > 10)
                    {
                        // The initial view shows the last tenth of the span. With numDays 400 it
                        // starts 40 days before the right edge, and autorange is turned off so
                        // Plotly keeps that window.
                        DateTime rangeSelectorStart = maxRangeSelector.AddDays((numDays / 10) * -1);

                        layout.XAxis[XAxisNum - 1].Range = new List<object>() { rangeSelectorStart as object, maxRangeSelector };
                        layout.XAxis[XAxisNum - 1].AutoRange = Plotly.Blazor.LayoutLib.XAxisLib.AutoRangeEnum.False;
              

                    
                        // The slider itself always covers the full span from the earliest date to
                        // the right edge.
                        layout.XAxis[XAxisNum - 1].RangeSlider = new()
                        {
                            Range = new List<object>(){
                            dateMin,maxRangeSelector
                        }
                        };
                        // The selector's background matches the paper colour, so the buttons blend
                        // with the chart.
                        layout.XAxis[XAxisNum - 1].RangeSelector = new()
                        {
                            Buttons = new List<Button>(),
                            BgColor = layout.PaperBgColor
                        };
                        // The week and "all" buttons are always added. The month, 3-month and
                        // 6-month buttons appear only when the span is longer than 31, 93 and 186
                        // days, so 400 days gives all five buttons.
                        layout.XAxis[XAxisNum - 1].RangeSelector.Buttons.Add(new Button { Step = ButtonLib.StepEnum.Day, Count = idx_oneWeek, Label = "w", StepMode = ButtonLib.StepModeEnum.Backward });
                        if (numDays > 31) { layout.XAxis[XAxisNum - 1].RangeSelector.Buttons.Add(new Button { Step = ButtonLib.StepEnum.Month, Count = idx_oneMonth, Label = "m", StepMode = ButtonLib.StepModeEnum.Backward }); }
                        if (numDays > 93) { layout.XAxis[XAxisNum - 1].RangeSelector.Buttons.Add(new Button { Step = ButtonLib.StepEnum.Month, Count = idx_threeMonths, Label = "3m", StepMode = ButtonLib.StepModeEnum.Backward }); }
                        if (numDays > 186) { layout.XAxis[XAxisNum - 1].RangeSelector.Buttons.Add(new Button { Step = ButtonLib.StepEnum.Month, Count = idx_sixMonth, Label = "6m", StepMode = ButtonLib.StepModeEnum.Backward }); }
                        layout.XAxis[XAxisNum - 1].RangeSelector.Buttons.Add(new Button { Step = ButtonLib.StepEnum.All, Label = "all" });

                    }
                }

            }
            if (YRangeset)
            {
                // Both bounds were set together by YRange, so GetValueOrDefault just unwraps them
                // here. Autorange is turned off so the fixed range is kept.
                layout.YAxis[YAxisNum - 1].Range = new List<object>() { FromYRange.GetValueOrDefault(), ToYRange.GetValueOrDefault() };
                layout.YAxis[YAxisNum - 1].AutoRange = Plotly.Blazor.LayoutLib.YAxisLib.AutoRangeEnum.False;
            }

            Console.WriteLine($"subplot process lines  {stopwatch.Elapsed}");
            // Each line is placed at the maximum or minimum of the subplot's y column. It is
            // labelled with where the extreme occurs: the time-of-day string from Item3 for minute
            // intervals, otherwise a date from DateLabel.
            foreach (Line line in Lines)
            {
                if (line.Horizontal)
                {
                    decimal yvalue = 0;
                    string linedesc = string.Empty;
                    // Only Maximum and Minimum find a value. Any other type draws at y = 0 with an
                    // empty location, and the annotation text then says "Minimum", because it
                    // tests only for Maximum.
                    switch (line.LineType)
                    {
                        case LineTypes.Maximum:
                            var max = GetMaxValue();
                            yvalue = max.Item1;
                            // For minute intervals the label keeps the time of day from Item3.
                            // Otherwise only the date of Item2 is shown; an Item2 that is not a
                            // date is shown as it is.
                            string xLocation = _DataViewConfig.Interval.ToLower().Contains("minutes") ? max.Item3 : DateLabel(max.Item2);
                            linedesc = xLocation;
                            break;
                        case LineTypes.Minimum:
                            var min = GetMinValue();
                            yvalue = min.Item1;
                            string xLocationMin = _DataViewConfig.Interval.ToLower().Contains("minutes") ? min.Item3 : DateLabel(min.Item2);
                            linedesc = xLocationMin;
                            break;
                        default:
                            yvalue = 0; break;
                    }
                    layout.Shapes ??= new List<Shape>();
                    // XRef "x domain" with X0 0 and X1 1 stretches the line across the full width
                    // of this subplot's x axis. The y values are in data units of its y axis.
                    layout.Shapes.Add(new Shape()
                    {
                        X0 = 0,
                        X1 = 1,
                        XRef = GetXAxis() + " domain",
                        Y0 = yvalue,
                        Y1 = yvalue,
                        YRef = GetYAxis() ?? "",
                        Opacity = line.Opacity,
                        Type = ShapeLib.TypeEnum.Line,
                        Line = new()
                        {
                            Color = line.Color,
                            Width = line.Width,
                            Dash = line.Style,
                        }
                    });
                    layout.Annotations ??= new List<Plotly.Blazor.LayoutLib.Annotation>();
                    // The text sits at the right edge of the x domain (X = 1) at the line's
                    // height. Its anchor comes from the line's Position, and the value is shown
                    // with two decimals.
                    layout.Annotations.Add(new Plotly.Blazor.LayoutLib.Annotation()
                    {
                        ShowArrow = false,
                        X = 1,
                        XRef = GetXAxis() + " domain",
                        Y = yvalue,
                        YRef = GetYAxis() ?? "",
                        Text = $"{(line.LineType == LineTypes.Maximum ? "Maximum" : "Minimum")} {YAxisFrom} is {yvalue.ToString("N2")} at {linedesc} ",

                        Font = new()
                        {
                            Color = line.Color,

                        },
                        XAnchor = line.XAnchor(),
                        YAnchor = line.YAnchor()
                    });
                }
                else
                {
                    decimal yvalue = 0;
                    object xvalue = string.Empty;
                    string xLocation = string.Empty;
                    switch (line.LineType)
                    {
                        case LineTypes.Maximum:
                            var max = GetMaxValue();
                            // For minute intervals the vertical line is placed at the raw x value
                            // from the data. Otherwise it is placed at the date string from
                            // DateLabel, which must match how the axis shows its values.
                            yvalue = max.Item1; xvalue = _DataViewConfig.Interval.ToLower().Contains("minutes") ? max.Item2 : DateLabel(max.Item2);
                            xLocation = _DataViewConfig.Interval.ToLower().Contains("minutes") ? max.Item3 : DateLabel(max.Item2);
                            break;
                        case LineTypes.Minimum:
                            var min = GetMinValue();
                            yvalue = min.Item1; xvalue = _DataViewConfig.Interval.ToLower().Contains("minutes") ? min.Item2 : DateLabel(min.Item2);
                            xLocation = _DataViewConfig.Interval.ToLower().Contains("minutes") ? min.Item3 : DateLabel(min.Item2);
                            break;
                        default:
                            yvalue = 0; break;
                    }

                    layout.Shapes ??= new List<Shape>();
                    // This mirrors the horizontal case: YRef "y domain" with Y0 0 and Y1 1 spans
                    // the full height, and the x values are in data units.
                    layout.Shapes.Add(new Shape()
                    {
                        Y0 = 0,
                        Y1 = 1,
                        YRef = GetYAxis() + " domain",
                        X0 = xvalue,
                        X1 = xvalue,
                        XRef = GetXAxis() ?? "",
                        Opacity = line.Opacity,
                        Type = ShapeLib.TypeEnum.Line,
                        Line = new()
                        {
                            Color = line.Color,
                            Width = line.Width,
                            Dash = line.Style,
                        }
                    });
                    layout.Annotations ??= new List<Plotly.Blazor.LayoutLib.Annotation>();
                    // The annotation sits at the top of the y domain (Y = 1), at the line's x
                    // position.
                    layout.Annotations.Add(new Plotly.Blazor.LayoutLib.Annotation()
                    {
                        ShowArrow = false,
                        Y = 1,
                        YRef = GetYAxis() + " domain",
                        X = xvalue,
                        XRef = GetXAxis() ?? "",
                        Text = $"{(line.LineType == LineTypes.Maximum ? "Maximum" : "Minimum")} {YAxisFrom} is {yvalue.ToString("N2")} at {xLocation} ",

                        Font = new()
                        {
                            Color = line.Color,
                        },
                        XAnchor = line.XAnchor(),
                        YAnchor = line.YAnchor()
                    });
                }

            }
            Console.WriteLine($"subplot end  {stopwatch.Elapsed}");
        }
        /// <summary>
        /// Builds one trace per series value, or a single trace for all rows when no series column
        /// is set. The column indices are read once up front, since each property access repeats
        /// the lookup.
        /// </summary>
        private void CreateTraces()
        {
            int seriesColumn = SeriesColNumber;
            int xColumn = XColumNumber;
            int yColumn = YColumNumber;
            if (HasSeries)
            {
                // Rows are grouped by the series value's text. A null series value falls into the
                // "" group, which gives a trace with an empty name and, for bars, no legend entry.
                var results = DataResult.Data.GroupBy(x => x[seriesColumn]?.ToString() ?? string.Empty).ToList();

                foreach (var result in results)
                {
                    var allResults = result.ToList();
                    string traceName;

                    // The id is appended only to non-empty series names, so the blank group stays
                    // unnamed.
                    if (ShowTraceId && !string.IsNullOrEmpty(result.Key))
                    {
                        traceName = $"{result.Key} - {TraceId}";
                    }
                    else
                    {
                        traceName = result.Key;
                    }

                    // X and Y are taken from each row in order. The values are passed through as
                    // they are, without conversion.
                    var rows = result.Select((cols, rowNum) => new { X = cols[xColumn], Y = cols[yColumn], RowNum = rowNum });

                    var x = rows.Select(x => x.X).ToList();
                    var y = rows.Select(x => x.Y).ToList();
                    // Each trace receives only its own group's rows as custom data.
                    CreateTrace(traceName, x, y, allResults);
                }
            }
            else
            {
                string traceName;
                if (ShowTraceId)
                {
                    // Without a series column, the trace is named after the y column, or "Value"
                    // when that name is null.
                    traceName = $"{(YAxisFrom ?? "Value")} - {TraceId}"; ;
                }
                else
                {
                    traceName = $"{(YAxisFrom ?? "Value")}";
                }
                var rows = DataResult.Data.Select((cols, rowNum) => new { X = cols[xColumn], Y = cols[yColumn], RowNum = rowNum });
                var x = rows.Select(x => x.X).ToList();
                var y = rows.Select(x => x.Y).ToList();
                CreateTrace(traceName, x, y, DataResult.Data.ToList());
            }
        }

        /// <summary>
        /// Formats dates as day, short month and year. Text that DateTime.TryParse accepts is
        /// reformatted the same way, other values come back as their ToString text, and null gives
        /// "".
        /// </summary>
        private static string DateLabel(object x)
        {
            if (x is DateTime d) { return d.ToString("dd MMM yyyy"); }
            return DateTime.TryParse(x?.ToString(), out var parsed) ? parsed.ToString("dd MMM yyyy") : x?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Returns the largest y value rounded to two places, the x value where it occurs, and that
        /// x as display text. Rows with a null x or y are ignored, and a y that Convert.ToDecimal
        /// cannot handle throws.
        /// </summary>
        private (decimal, object, string) GetMaxValue()
        {
            decimal value = 0;
            object xValue = string.Empty;
            string xValueStr = string.Empty;
            int xColumn = XColumNumber;
            int yColumn = YColumNumber;
            // With stacked series, the largest stack is wanted. Rows are summed per x value, so
            // x=A with y 2 and 3, against x=B with y 4, gives 5 at A.
            if (HasSeries && StackSeries == true)
            {
                var max = DataResult.Data
          .Select((row, rowNum) => new { RowNum = rowNum, X = row[xColumn], Y = row[yColumn] })
          .Where(row => row.Y != null && row.X != null)
          .Select(row => new { row.X, Y = Convert.ToDecimal(row.Y) })
          .GroupBy(x => x.X)
          .Select(x => new { x.Key, Sum = x.Sum(y => y.Y) })
          .OrderByDescending(row => row.Sum)
          .FirstOrDefault();
                // When no row has both x and y, the result is (0, "", "").
                if (max == null)
                {
                    return (0, string.Empty, string.Empty);
                }
                value = decimal.Round(max.Sum, 2);
                xValue = max.Key ?? string.Empty;
                xValueStr = xValue.ToString() ?? string.Empty;
            }
            else
            {
                // Unstacked, the single largest row wins. OrderByDescending is stable, so ties go
                // to the earliest row.
                var max = DataResult.Data
                    .Select((row, rowNum) => new { RowNum = rowNum, X = row[xColumn], Y = row[yColumn] })
                    .Where(row => row.Y != null && row.X != null)
                    .Select(row => new { row.X, Y = Convert.ToDecimal(row.Y) })
                    .OrderByDescending(row => row.Y)
                    .FirstOrDefault();
                if (max == null) { return (0, string.Empty, string.Empty); }
                value = decimal.Round(max.Y, 2);
                xValue = max.X ?? string.Empty;
                xValueStr = xValue.ToString() ?? string.Empty;
            }
            // On a date axis the display text is rebuilt as a 12-hour date and time with an AM/PM
            // marker.
            if (IsCategoryDateAxis) { xValueStr = Convert.ToDateTime(xValue).ToString("dd MMM yyyy hh:mm tt"); }
            return (value, xValue, xValueStr);
        }
        /// <summary>
        /// Mirrors GetMaxValue with ascending order: the smallest per-x sum when stacked with
        /// series, otherwise the smallest row, with ties going to the earliest row. Empty input
        /// gives the same (0, "", "") result.
        /// </summary>
        private (decimal, object, string) GetMinValue()
        {
            decimal value = 0;
            object xValue = string.Empty;
            string xValueStr = string.Empty;
            int xColumn = XColumNumber;
            int yColumn = YColumNumber;
            if (HasSeries && StackSeries == true)
            {
                var min = DataResult.Data
          .Select((row, rowNum) => new { RowNum = rowNum, X = row[xColumn], Y = row[yColumn] })
          .Where(row => row.Y != null && row.X != null)
          .Select(row => new { row.X, Y = Convert.ToDecimal(row.Y) })
          .GroupBy(x => x.X)
          .Select(x => new { x.Key, Sum = x.Sum(y => y.Y) })
          .OrderBy(row => row.Sum)
          .FirstOrDefault();
                if (min == null)
                {
                    return (0, string.Empty, string.Empty);
                }
                value = decimal.Round(min.Sum, 2);
                xValue = min.Key ?? string.Empty;
                xValueStr = xValue.ToString() ?? string.Empty;
            }
            else
            {
                var min = DataResult.Data
                    .Select((row, rowNum) => new { RowNum = rowNum, X = row[xColumn], Y = row[yColumn] })
                    .Where(row => row.Y != null && row.X != null)
                    .Select(row => new { row.X, Y = Convert.ToDecimal(row.Y) })
                    .OrderBy(row => row.Y)
                    .FirstOrDefault();
                if (min == null) { return (0, string.Empty, string.Empty); }
                value = decimal.Round(min.Y, 2);
                xValue = min.X ?? string.Empty;
                xValueStr = xValue.ToString() ?? string.Empty;
            }
            // On a date axis the display text is rebuilt with a 24-hour time through the
            // ToDateTimeString extension.
            if (IsCategoryDateAxis) { xValueStr = Convert.ToDateTime(xValue).ToDateTimeString("dd MMM yyyy HH:mm"); }
            return (value, xValue, xValueStr);
        }
        /// <summary>
        /// Appends one trace of the kind ChartType selects. Every trace gets the full source rows
        /// of its group as custom data, so hover templates can refer to any column.
        /// </summary>
        private void CreateTrace(string traceName, List<object> x, List<object> y,
            List<object[]> customData)
        {
            Console.WriteLine("######### Create Trace ##########");
            Console.WriteLine("Name: " + traceName);
            Console.WriteLine("GetXAxis: " + GetXAxis());
            Console.WriteLine("GetYAxis: " + GetYAxis());

            Console.WriteLine("######### END Create Trace ##########");

            // Each row array becomes one custom-data entry, matching the points by position.
            List<object> customDataObject = customData.Cast<object>().ToList();
            switch (ChartType)
            {
                case PlotChartType.Bar:
                    // Bars with an empty name are left out of the legend.
                    Bar barCHart = new Bar
                    {
                        X = x,
                        Y = y,
                        Name = traceName,
                        XAxis = GetXAxis(),
                        YAxis = GetYAxis(),

                        HoverTemplate = _traceHoverTemplate,

                        ShowLegend = traceName?.ToString() != "",

                        CustomData = customDataObject
                    };

                    Traces.Add(barCHart);
                    break;

                case PlotChartType.Spline:
                    // More than 10000 points without a range slider switch to ScatterGl for WebGL
                    // rendering. That path uses GetLineShapeGL, which draws spline as linear.
                    Traces.Add(x.Count > 10000 && !RangeSlider ?
                        new ScatterGl
                        {
                            X = x,
                            Y = y,
                            Name = traceName,
                            XAxis = GetXAxis(),
                            YAxis = GetYAxis(),
                            Mode = ModeFlag.Lines | ModeFlag.Markers,
                            ConnectGaps = false,
                            Line = new() { Shape = GetLineShapeGL() },
                            HoverTemplate = _traceHoverTemplate,
                            CustomData = customDataObject
                        } :
                        new Scatter
                        {
                            X = x,
                            Y = y,
                            Name = traceName,
                            XAxis = GetXAxis(),
                            YAxis = GetYAxis(),
                            Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines | Plotly.Blazor.Traces.ScatterLib.ModeFlag.Markers,
                            ConnectGaps = false,
                            Line = new() { Shape = GetLineShape() },
                            HoverTemplate = _traceHoverTemplate,
                            CustomData = customDataObject
                        });
                    break;

                case PlotChartType.Scatter:
                    // The same 10000-point threshold applies here. The ScatterGl variant shares
                    // the fill rule below but gets no stack group.
                    if (x.Count > 10000 && !RangeSlider)
                    {
                        Traces.Add(new ScatterGl
                        {
                            X = x,
                            Y = y,
                            Name = traceName,
                            XAxis = GetXAxis(),
                            YAxis = GetYAxis(),
                            Mode = ModeFlag.Lines,
                            ConnectGaps = false,
                            Line = new() { Shape = GetLineShapeGL() },
                            Fill = NumTrace == 0 ? ScatterGlLib.FillEnum.ToZeroY : ScatterGlLib.FillEnum.ToNextY,
                            HoverTemplate = _traceHoverTemplate,
                            CustomData = customDataObject
                        });
                        break;
                    }
                    // The first trace in Traces fills down to zero and later ones fill to the
                    // previous trace. NumTrace counts every trace added so far, including those
                    // from earlier series groups.
                    var coreTrace = new Scatter
                        {
                            X = x,
                            Y = y,
                            Name = traceName,
                            XAxis = GetXAxis(),
                            YAxis = GetYAxis(),
                            Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines,
                            ConnectGaps = false,
                            Line = new() { Shape = GetLineShape() },
                            Fill = NumTrace == 0 ? Plotly.Blazor.Traces.ScatterLib.FillEnum.ToZeroY : Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY,
                            HoverTemplate = _traceHoverTemplate,
                            CustomData = customDataObject
                        };
                    // Traces that share a stack group are stacked by Plotly. The query name is
                    // used so that all series of this subplot stack together, with "a" used when
                    // Query is null.
                    if (StackSeries) { coreTrace.StackGroup = Query ?? "a"; }
                    Traces.Add(coreTrace);

                    break;
            }
        }
    }
}
