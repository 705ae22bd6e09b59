/*
 * Builds a row of MudBlazor dropdowns for a data query. The choices are date range, interval,
 * series, measures, time of use, time zone, comparison mode and chart display. Once enough of them
 * are filled, it loads data through the injected IClientDataService and shows the resulting notes
 * and a chart. Every dropdown's text change calls DropDownChanged, which checks the required
 * selections and picks one of three loaders by the comparison choice. Each loader copies the
 * selections onto the service's properties, awaits GetDataAsync(OrgCode), and stores results in
 * DataResult and DataResult2 and notes in _messages. BuildRenderTree reads those fields, and
 * _inProgress keeps a second load from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Model.Models.DataServices;
using ChartType = BraroLio.Portal.Controls.Enums.ChartType;

namespace BraroLio.Portal.Controls.DataService
{
    /// <summary>
    /// The UI is built in C# through BuildRenderTree rather than markup, so all query state lives
    /// in private fields that both the render code and the loaders read and write.
    /// </summary>
    public class DataServiceChartComponent : ComponentBase
    {
        /// <summary>
        /// Each loader assigns this object's properties one by one and then calls GetDataAsync. The
        /// comparison loaders change only the dates or the Account between their two calls and
        /// otherwise reuse what they already assigned.
        /// </summary>
        [Inject] public IClientDataService ClientDataService { get; set; }

        /// <summary>
        /// Written to the service's Account at the start of every loader; in the account comparison
        /// it is used only for the first request.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Passed as the only argument to every GetDataAsync call.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public string OrgCode { get; set; } = string.Empty;

        [Parameter]
        [EditorRequired]
        public string ProviderName { get; set; } = string.Empty;

        [Parameter]
        [EditorRequired]
        public ChartRenderOption RenderOption { get; set; }

        /// <summary>
        /// Handed unchanged to whichever chart component is rendered.
        /// </summary>
        [Parameter]
        public string ChartId { get; set; } = string.Empty;

        /// <summary>
        /// Result of the first request in every loader; both the single chart and the comparison
        /// chart receive it.
        /// </summary>
        public DataResult DataResult { get; set; }
        /// <summary>
        /// Set only by the two comparison loaders; LoadData resets it to null, and BuildRenderTree
        /// uses that null check to choose between the single and the comparison chart.
        /// </summary>
        public DataResult DataResult2 { get; set; }
        /// <summary>
        /// Holds the literal label picked ("Year", "Month", "Week" or "Day"). The loaders switch on
        /// these exact strings, so a label changed in BuildRenderTree must also change in every
        /// switch.
        /// </summary>
        private string _dateRange = string.Empty;
        /// <summary>
        /// Holds the literal interval label, for example "30 Minute"; the loaders map each label to
        /// a resolution period and size.
        /// </summary>
        private string _interval = string.Empty;
        /// <summary>
        /// Holds the Value of the chosen SeriesOptions entry; it is empty for "None", and
        /// DropDownChanged does not require it.
        /// </summary>
        private string _series = string.Empty;
        /// <summary>
        /// Chart type passed to the chart components; the comparison branches in DropDownChanged
        /// overwrite it with DateTimeSeriesCompareHozChart before loading.
        /// </summary>
        private ChartType _display = ChartType.DateTimeSeriesChart;
        private string _tou = string.Empty;
        private string _timeZone = string.Empty;
        /// <summary>
        /// Its text chooses the loader: the two comparison labels each have their own loader, and
        /// any other value, including "No Compare", runs LoadData.
        /// </summary>
        private string _compare = string.Empty;
        /// <summary>
        /// Bound as the Measure select's single Value only; the measures actually requested come
        /// from _measures.
        /// </summary>
        private string _measureValue = string.Empty;
        /// <summary>
        /// Replaced by the select's SelectedValues on every change and joined with commas for the
        /// request. For example, choosing Consumption and Pf sends "Consumption,Pf". A load only
        /// starts while this holds at least one entry.
        /// </summary>
        private IEnumerable<string> _measures = new HashSet<string>();
        /// <summary>
        /// Notes shown as alerts. Each loader replaces this field with the first result's Notes
        /// list and then appends to it, so notes added before a result arrives, such as "Load
        /// Data", are dropped.
        /// </summary>
        private List<DataNote> _messages = new();
        /// <summary>
        /// True for a loader's whole run, across its awaits; DropDownChanged ignores changes while
        /// it is set, so loads never overlap.
        /// </summary>
        private bool _inProgress;
        /// <summary>
        /// Cleared when a loader starts and set only when a result has no error and a nonzero row
        /// count. In the comparison loaders only the second result can set it. It gates the chart
        /// and the automatic hiding of messages.
        /// </summary>
        private bool _dataLoadedOk;
        /// <summary>
        /// Alerts render only while this is set; loaders set it, and DropDownChanged clears it
        /// after a successful load.
        /// </summary>
        private bool _showMessages;

        [Parameter] public string CssClass { get; set; }

        /// <summary>
        /// The Value is written to the service's Series by LoadData only; the Text is what the
        /// dropdown shows.
        /// </summary>
        private static readonly (string Value, string Text)[] SeriesOptions =
        {
            ("", "None"),
            ("Quality", "By Quality"),
            ("MeterType", "By Meter Type"),
            ("SiteCode", "By Site"),
            ("SiteAccount", "By Site Account"),
            ("Tou", "By Time of Use"),
            ("Channel", "By Channel"),
            ("ChannelNumber", "By Channel Number"),
            ("Meter", "By Meter Serial"),
            ("MeterRegister", "By Meter Register"),
            ("Tariff", "By Tariff")
        };

        /// <summary>
        /// Offered in the one multi-select; the chosen Values end up comma-joined in the service's
        /// Values property.
        /// </summary>
        private static readonly (string Value, string Text)[] MeasureOptions =
        {
            ("Consumption", "Consumed Energy"),
            ("Generation", "Generated Energy"),
            ("NetEnergy", "Net Energy"),
            ("DemandKW", "Demand kW"),
            ("DemandKVA", "Apparent Demand KVA"),
            ("Pf", "Power Factor"),
            ("LeadingKVARh", "Leading kVARh"),
            ("LaggingKVARh", "Lagging kVArh"),
            ("ReadValue", "Raw Read Value"),
            ("Sites", "Sites"),
            ("IntervalSites", "Interval Sites"),
            ("BasicSites", "Basic Sites"),
            ("MissingSites", "Missing Sites "),
            ("ExpectedSites", "Expected Sites"),
            ("ExpectedIntervalSites", "Expected Interval Sites"),
            ("ExpectedBasicSites", "Expected Basic Sites")
        };

        /// <summary>
        /// Must stay declared above TouOptions. Static field initializers run in textual order, and
        /// TouOptions reads this array while it is built, so moving it below would leave it null at
        /// that point.
        /// </summary>
        private static readonly string[] TouCodes =
        {
            "ACTEWAGL.TOU.BIZ", "ACTEWAGL.TOU.RESI", "ACTEWAGL.TOU.RESIDEM",
            "AUSGRID.TOU.DEMAND", "AUSGRID.TOU.EA959", "AUSGRID.TOU.EA960", "AUSGRID.TOU.OTHER",
            "AUSGRID.TOU.RESI", "AUSGRID.TOU.SMALLBIZ", "AUSGRID.TOU.SMALLBUSDEMAND",
            "CITIPP.TOU.2PART", "CITIPP.TOU.2PART7DAY", "CITIPP.TOU.7TO19", "CITIPP.TOU.CRDS",
            "CITIPP.TOU.FLEXNONRES", "CITIPP.TOU.FLEXRES", "CITIPP.TOU.NONRES2PART", "CITIPP.TOU.NONRESDEM",
            "CITIPP.TOU.PEAK10TO18", "CITIPP.TOU.PEAK13TO15", "CITIPP.TOU.PEAK13TO16", "CITIPP.TOU.PEAK15TO21",
            "CITIPP.TOU.PEAK16TO19", "CITIPP.TOU.PEAK9TO21", "CITIPP.TOU.RESDEM",
            "CNRGYP.TOU.BLTTEX1", "CNRGYP.TOU.BLTTSS2", "CNRGYP.TOU.DEMPKSH", "CNRGYP.TOU.INT",
            "CNRGYP.TOU.INT_2017", "CNRGYP.TOU.OBSOLETE", "CNRGYP.TOU.RES", "CNRGYP.TOU.TTPTR",
            "EASTERN.CAPACITY.NOPEAK", "EASTERN.TOU.1521MONSUN", "EASTERN.TOU.2PARTMAYSEP",
            "EASTERN.TOU.2PARTSKIFIELD", "EASTERN.TOU.39DECMAR", "EASTERN.TOU.3PARTSTRUCT",
            "EASTERN.TOU.3PARTSTRUCT13", "EASTERN.TOU.3PARTSTRUCT7", "EASTERN.TOU.3PARTSTRUCT8",
            "EASTERN.TOU.711MONFRI", "EASTERN.TOU.711MONSUN", "EASTERN.TOU.88MONFRI",
            "EASTERN.TOU.9TO21MONFRI", "EASTERN.TOU.CRITICALPEAK", "EASTERN.TOU.SEASONDEMSTRUCT15",
            "EASTERN.TOU.SUMMERSOLAR",
            "ENDEAVOUR.DEMAND.HIGHLOW", "ENDEAVOUR.DEMAND.HIGHLOW_2019", "ENDEAVOUR.TOU",
            "ENDEAVOUR.TOU.DEMHIGH", "ENDEAVOUR.TOU.DEMLOW", "ENDEAVOUR.TOU.SEASONS",
            "ENERGEX.EVENINGNIGHT", "ENERGEX.LVDEM", "ENERGEX.TOU.BUS", "ENERGEX.TOU.CAC",
            "ENERGEX.TOU.CAC.HOL", "ENERGEX.TOU.DEMBUS", "ENERGEX.TOU.DEMBUS.HOL", "ENERGEX.TOU.DEMRESI",
            "ENERGEX.TOU.DEMRESISAC", "ENERGEX.TOU.DEMSBSAC", "ENERGEX.TOU.RES",
            "ERGON.EVENINGNIGHT", "ERGON.SAC.DEMAND", "ERGON.SAC.SMALLBUSDEMAND",
            "ERGON.SAC.SMALLBUSINESS_TOU", "ERGON.SAC.TOU",
            "GLOBAL.CONCESSIONS.ACT.TOU", "GLOBAL.CONCESSIONS.TAS.HEATING.SEASON",
            "INTEGP.TOU.N61",
            "POWCP.TOU.2PART", "POWCP.TOU.2PART7DAY", "POWCP.TOU.7TO19", "POWCP.TOU.CLIMATE",
            "POWCP.TOU.FLEXNONRES", "POWCP.TOU.FLEXRES", "POWCP.TOU.NONRES2PART", "POWCP.TOU.NONRESDEM",
            "POWCP.TOU.PEAK10TO18", "POWCP.TOU.PEAK13TO16", "POWCP.TOU.PEAK15TO21", "POWCP.TOU.PEAK16TO19",
            "POWCP.TOU.PEAK9TO21", "POWCP.TOU.PRDS", "POWCP.TOU.RESDEM",
            "Snowy.RETAIL.ACT_TOU1", "Snowy.RETAIL.ACT_TOU4", "Snowy.RETAIL.NSW_TOU1", "Snowy.RETAIL.NSW_TOU3",
            "Snowy.RETAIL.QLD_TOU1", "Snowy.RETAIL.SA_TOU1", "Snowy.RETAIL.SA_TOU2", "Snowy.RETAIL.SA_TOU3",
            "Snowy.RETAIL.SOLAR.FLAT", "Snowy.RETAIL.SOLAR.NSW_TOU1", "Snowy.RETAIL.SOLAR.SA_TOU1",
            "Snowy.RETAIL.SOLAR.VIC_TOU1", "Snowy.RETAIL.VIC_TOU1", "Snowy.RETAIL.VIC_TOU2",
            "Snowy.RETAIL.VIC_TOU3", "Snowy.RETAIL_FLAT", "Snowy.RETAIL_TOU1", "Snowy.RETAIL_TOU2",
            "SOLARISP.DEM.10AM-8PM-WRKDAYS", "SOLARISP.TOU.3PARTSEASON", "SOLARISP.TOU.711MONFRI",
            "SOLARISP.TOU.711MONSUN", "SOLARISP.TOU.DEMAND", "SOLARISP.TOU.PEAK15TO21",
            "SOLARISP.TOU.PEAK16TO19", "SOLARISP.TOU.PEAK8TO20", "SOLARISP.TOU.PEAK9TO21",
            "TASNET.TOU.BIZ", "TASNET.TOU.IRRIGATION", "TASNET.TOU.RETAIL",
            "UMPLP.BDT", "UMPLP.CAPACITY.NOPEAK", "UMPLP.LBDT", "UMPLP.PEAKANNDEM.CBD", "UMPLP.PEAKANNDEM.SA",
            "UMPLP.RELETOUCL", "UMPLP.RELETOUCL.FY23", "UMPLP.RESTOU", "UMPLP.RESTOUCL", "UMPLP.RPRODEM",
            "UMPLP.SB", "UMPLP.TOU.3PARTSEASON", "UMPLP.TOU.3PARTSEASONBIZ", "UMPLP.TOU.ACTDEMAND",
            "UMPLP.TOU.BUS2RATE", "UMPLP.TOU.CL", "UMPLP.TOU.LVAGREED", "UMPLP.TOU.SPORTS",
            "UNITED.TOU.FLATOP", "UNITED.TOU.PEAK10TO18", "UNITED.TOU.PEAK13TO16", "UNITED.TOU.PEAK15TO21",
            "UNITED.TOU.PEAK16TO19", "UNITED.TOU.PEAK7TO19", "UNITED.TOU.PEAK9TO21", "UNITED.TOU.ROLLDEM",
            "UNITED.TOU.SEASDEM", "UNITED.TOU.SUMDEM", "UNITED.TOU.SUMLVDEM", "UNITED.TOU.SUMMER1PART",
            "UNITED.TOU.SUMMER2PART", "UNITED.TOU.SUMMER2PART.7TO7", "UNITED.TOU.SUMMER2PART.LOCAL",
            "UNITED.TOU.SUMMER2PART7DAY", "UNITED.TOU.SUMMER2PARTHV", "UNITED.TOU.TOD", "UNITED.TOU.TOD9",
            "UNITED.TOU.TODFLEX", "UNITED.TOU.URDS"
        };

        /// <summary>
        /// The two descriptive entries come first, followed by one entry per code with the code as
        /// both value and text. The list therefore has TouCodes.Length plus 2 entries.
        /// </summary>
        private static readonly (string Value, string Text)[] TouOptions =
            new (string Value, string Text)[]
                {
                    ("Retail", "The current retail Tou per site "),
                    ("Network", "The current network tou per site ")
                }
                .Concat(TouCodes.Select(code => (code, code)))
                .ToArray();

        /// <summary>
        /// The Value is the exact string sent as the service's TimeZone; the Text only adds a
        /// description for display.
        /// </summary>
        private static readonly (string Value, string Text)[] TimeZoneOptions =
        {
            ("E. Australia Standard Time", "E. Australia Standard Time (AEMO+QLD)"),
            ("AUS Eastern Standard Time", "AUS Eastern Standard Time (NSW+VIC+ACT Local time)"),
            ("UTC", "UTC"),
            ("Greenwich Standard Time", "Greenwich Standard Time"),
            ("Cen. Australia Standard Time", "Cen. Australia Standard Time (SA No DLS)"),
            ("AUS Central Standard Time", "AUS Central Standard Time (SA with DLS)"),
            ("West Pacific Standard Time", "West Pacific Standard Time"),
            ("Tasmania Standard Time", "Tasmania Standard Time")
        };

        /// <summary>
        /// Typed by ChartType rather than string, so AddSelect and SelectItems produce a
        /// MudSelect&lt;ChartType&gt; for the Display dropdown.
        /// </summary>
        private static readonly (ChartType Value, string Text)[] DisplayOptions =
        {
            (ChartType.DateTimeSeriesChart, "Time Series - line"),
            (ChartType.StackedBarChart, "Stacked Column"),
            (ChartType.DateTimeSeriesAreaChart, "Area"),
            (ChartType.DateTimeSeriesAccumulatedAreaChart, "Accumulated Area"),
            (ChartType.HeatMapChart, "Heat Map"),
            (ChartType.ThreeDChart, "3D Plot"),
            (ChartType.TreeMapChart, "Tree Plot"),
            (ChartType.ProfileChart, "Profile"),
            (ChartType.ProfileDistChart, "Profile Distribution")
        };

        /// <summary>
        /// Renders three parts in order: the paper holding the dropdown grid, then the alerts, then
        /// at most one chart. Sequence numbers are fixed per call site, as Blazor's diffing
        /// expects, and the alert loop reuses 10 to 15 on each pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "px-2  ");
            // Each AddSelect call inside the grid opens its own MudItem, so the eight dropdowns
            // become eight grid cells.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(3);
                paper.AddComponentParameter(4, "Spacing", 2);
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
                {
                    // Each select gets the field's current value and a setter lambda; the callback
                    // is created with this as receiver, so the component re-renders after the
                    // field is written.
                    AddSelect(grid, "DateRange", _dateRange, value => _dateRange = value,
                        SelectItems("Year", "Month", "Week", "Day"));
                    AddSelect(grid, "Interval", _interval, value => _interval = value,
                        SelectItems("Monthly", "Weekly", "Daily", "Hourly", "30 Minute", "15 Minute", "5 Minute"));
                    AddSelect(grid, "Series", _series, value => _series = value, SelectItems(SeriesOptions));
                    // Measure is the only multi-select; its chosen set is tracked in _measures
                    // through the extra parameters AddSelect adds.
                    AddSelect(grid, "Measure", _measureValue, value => _measureValue = value,
                        SelectItems(MeasureOptions), true);
                    AddSelect(grid, "Tou", _tou, value => _tou = value, SelectItems(TouOptions));
                    AddSelect(grid, "TimeZone", _timeZone, value => _timeZone = value, SelectItems(TimeZoneOptions));
                    // These three labels are compared literally in DropDownChanged to pick the
                    // loader.
                    AddSelect(grid, "Compare", _compare, value => _compare = value,
                        SelectItems("No Compare", "Compare with Previous period", "Compare with another Account"));
                    // Passing the ChartType options makes T ChartType here, so the setter receives
                    // the enum value directly.
                    AddSelect(grid, "Display", _display, value => _display = value, SelectItems(DisplayOptions));
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            // Alerts stay visible until DropDownChanged hides them 5 seconds after a successful
            // load, or until each one is closed.
            if (_showMessages)
            {
                foreach (var message in _messages)
                {
                    builder.OpenComponent<MudAlert>(10);
                    builder.AddComponentParameter(11, "Severity", SeverityOf(message.Type));
                    builder.AddComponentParameter(12, "ShowCloseIcon", true);
                    // The foreach variable is fresh per iteration, so each close callback removes
                    // its own note. Because the callback's receiver is this, the removal is
                    // followed by a re-render that drops the alert.
                    builder.AddComponentParameter(13, "CloseIconClicked",
                        EventCallback.Factory.Create<MudAlert>(this, () => _messages.Remove(message)));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(alert => alert.AddContent(15, message.Text)));
                    builder.CloseComponent();
                }
            }

            // No chart is drawn until a loader has succeeded; a failed or in-progress load removes
            // any earlier chart.
            if (_dataLoadedOk)
            {
                // A null DataResult2 means the last load was a single query, so only DataResult is
                // charted.
                if (DataResult2 == null)
                {
                    builder.OpenComponent<ChartComponent>(20);
                    builder.AddComponentParameter(21, "ChartType", _display);
                    builder.AddComponentParameter(22, "DataResult", DataResult);
                    builder.AddComponentParameter(23, "ChartId", ChartId);
                    builder.CloseComponent();
                }
                else
                {
                    // The comparison chart gets both results and the chart type, which the
                    // comparison branches force to DateTimeSeriesCompareHozChart.
                    builder.OpenComponent<CompareChartComponent>(24);
                    builder.AddComponentParameter(25, "DataResult", DataResult);
                    builder.AddComponentParameter(26, "DataResult2", DataResult2);
                    builder.AddComponentParameter(27, "ChartType", _display);
                    builder.AddComponentParameter(28, "ChartId", ChartId);
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Wraps a MudSelect&lt;T&gt; in a MudItem one grid unit wide at the lg breakpoint. Value
        /// and ValueChanged carry the caller's field and setter, so the field changes only through
        /// valueChanged. Every select also wires TextChanged to DropDownChanged, which is how any
        /// selection can start a load. The multiSelection flag binds the select to _measures with
        /// string callbacks, so it is only meaningful for a string select.
        /// </summary>
        private void AddSelect<T>(RenderTreeBuilder builder, string label, T value, Action<T> valueChanged,
            RenderFragment items, bool multiSelection = false)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "lg", 1);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudSelect<T>>(3);
                item.AddComponentParameter(4, "Label", label);
                item.AddComponentParameter(5, "AnchorOrigin", Origin.BottomCenter);
                item.AddComponentParameter(6, "Variant", Variant.Filled);
                item.AddComponentParameter(7, "FullWidth", false);
                item.AddComponentParameter(8, "Dense", true);
                item.AddComponentParameter(9, "Margin", Margin.Dense);
                // The multi-select binding goes straight to _measures; value and valueChanged
                // still bind the single Value alongside it.
                if (multiSelection)
                {
                    item.AddComponentParameter(10, "MultiSelection", true);
                    item.AddComponentParameter(11, "SelectedValues", _measures);
                    item.AddComponentParameter(12, "SelectedValuesChanged",
                        EventCallback.Factory.Create<IEnumerable<string>>(this, values => _measures = values));
                }
                // Registered for every select, including Display and Series, so changing either
                // also re-runs the load check.
                item.AddComponentParameter(13, "TextChanged", EventCallback.Factory.Create<string>(this, DropDownChanged));
                item.AddComponentParameter(14, "Value", value);
                item.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<T>(this, valueChanged));
                item.AddAttribute(16, "ChildContent", items);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Items carry only a Value and no ChildContent, so the field receives the very string
        /// listed. For example, choosing "15 Minute" sets _interval to "15 Minute", which the
        /// loaders turn into Minutes with size 15.
        /// </summary>
        private static RenderFragment SelectItems(params string[] values) => builder =>
        {
            foreach (var value in values)
            {
                builder.OpenComponent<MudSelectItem<string>>(0);
                builder.AddComponentParameter(1, "Value", value);
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Stores Value and renders Text as the item's content. For example, choosing "By Site"
        /// stores "SiteCode" in _series.
        /// </summary>
        private static RenderFragment SelectItems<T>((T Value, string Text)[] options) => builder =>
        {
            foreach (var (value, text) in options)
            {
                builder.OpenComponent<MudSelectItem<T>>(0);
                builder.AddComponentParameter(1, "Value", value);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, text)));
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Maps a note's Type through Same: "Error", "Warning" and "Success" get the matching
        /// severity, and every other value, including "Info", gets Severity.Info.
        /// </summary>
        private static Severity SeverityOf(string type)
        {
            if (type.Same("Error"))
            {
                return Severity.Error;
            }

            if (type.Same("Warning"))
            {
                return Severity.Warning;
            }

            if (type.Same("Success"))
            {
                return Severity.Success;
            }

            return Severity.Info;
        }

        /// <summary>
        /// Runs after every dropdown text change. It acts only when the required fields are filled
        /// and no load is running, then picks the loader and afterwards manages how long the
        /// messages stay visible.
        /// </summary>
        private async Task DropDownChanged(string value)
        {
            // Series and display are not checked. A change made while _inProgress is set is
            // dropped, not queued, so it takes effect only on a later change.
            if (!string.IsNullOrWhiteSpace(_dateRange) && !string.IsNullOrWhiteSpace(_interval) &&
                !string.IsNullOrWhiteSpace(_tou) &&
                !string.IsNullOrWhiteSpace(_timeZone) && !string.IsNullOrWhiteSpace(_compare) && _measures.Any() &&
                !_inProgress)
            {
                if (_compare.Same("Compare with Previous period"))
                {
                    // Both comparison modes force the comparison chart type, overriding the
                    // Display selection.
                    _display = ChartType.DateTimeSeriesCompareHozChart;
                    await LoadDataCompareSameSiteDifferentPeriodsDemo();
                    
                }
                else if (_compare.Same("Compare with another Account"))
                {
                    _display = ChartType.DateTimeSeriesCompareHozChart;
                    await LoadDataCompareDiffSiteSamePeriodsDemo();
                }
                else
                {
                    // Only this branch clears old notes and shows "Load Data" before loading; the
                    // note is replaced once LoadData receives a result.
                    _messages.Clear();
                    _showMessages = true;
                    _messages.Add(new DataNote("Info", "Load Data"));
                    await InvokeAsync(StateHasChanged);
                    await LoadData();
                }

                // Shows the outcome, then waits 5000 ms and hides the messages only if the load
                // succeeded, so failures stay on screen. During the wait _inProgress is already
                // false, so another change can start a new load.
                await InvokeAsync(StateHasChanged);
                await Task.Delay(5000);
                if (_dataLoadedOk)
                {
                    _showMessages = false;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        /// <summary>
        /// Loads the same account for two periods. The first request covers the chosen range. The
        /// second covers a range shifted back by one year, one month or seven days and then aligned
        /// by the first result. Both results go to the comparison chart.
        /// </summary>
        private async Task LoadDataCompareSameSiteDifferentPeriodsDemo()
        {
            // Flags are set before the first await so the gate in DropDownChanged sees the running
            // load and the refresh removes any earlier chart.
            _inProgress = true;
            _dataLoadedOk = false;
            Console.WriteLine("Load Data");
            await InvokeAsync(StateHasChanged);
            try
            {
                // These stay at DateTime's default if _dateRange matches no case; in that case the
                // service dates are not assigned here either.
                var compareFromDate = new DateTime();
                var compareToDate = new DateTime();
                DateTime alignedFromDate;
                DateTime alignedToDate;

                switch (_dateRange)
                {
                    case "Year":
                        // Year: ToDate comes from EndOfPreviousMonth of today and FromDate from
                        // SOM of ToDate moved back 11 months; both comparison ends are moved back
                        // one year.
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM().AddMonths(-11);
                        compareFromDate = ClientDataService.FromDate.Value.AddYears(-1);
                        compareToDate = ClientDataService.ToDate.Value.AddYears(-1);
                        break;

                    case "Month":
                        // Month: same ToDate as Year, FromDate is SOM of it, and the comparison
                        // ends move back one month each.
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM();
                        compareFromDate = ClientDataService.FromDate.Value.AddMonths(-1);
                        compareToDate = ClientDataService.ToDate.Value.AddMonths(-1);
                        break;

                    case "Week":
                        // Week: ToDate is the day before StartOfWeek of today, FromDate is
                        // StartOfWeek of that day, and the comparison is the same span 7 days
                        // earlier.
                        ClientDataService.ToDate = DateTime.Today.StartOfWeek().AddDays(-1);
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.StartOfWeek();
                        compareFromDate = ClientDataService.FromDate.Value.AddDays(-7);
                        compareToDate = ClientDataService.ToDate.Value.AddDays(-7);
                        break;
                      case "Day":
                        // Day: both ends are today minus 10 days, so the comparison day is 17 days
                        // before today.
                        ClientDataService.ToDate = DateTime.Today.AddDays(-10);
                        ClientDataService.FromDate = ClientDataService.ToDate;
                        compareFromDate = ClientDataService.FromDate.Value.AddDays(-7);
                        compareToDate = ClientDataService.ToDate.Value.AddDays(-7);
                        break;
                }

                // Each interval label sets a period and a size. For example, "30 Minute" gives
                // Minutes with size 30, and Monthly, Weekly, Daily and Hourly all use size 1. An
                // unmatched label assigns neither.
                switch (_interval)
                {
                    case "Monthly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Months;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Weekly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Weeks;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Daily":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Days;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Hourly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Hours;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "30 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 30;
                        break;
                    case "15 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 15;
                        break;
                    case "5 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 5;
                        break;
                }

                // ProviderName is fixed here rather than taken from the ProviderName parameter,
                // and Series is not assigned by this loader.
                ClientDataService.Account = AccountNumber;
                ClientDataService.ProviderName = "IntervalMeterData";
                ClientDataService.Values = string.Join(",", _measures);
                ClientDataService.Tou = _tou;
                ClientDataService.TimeZone = _timeZone;
                Console.WriteLine("call");
                // First request: the chosen, unshifted period.
                DataResult = await ClientDataService.GetDataAsync(OrgCode);
                // The ?? true makes the log read Error=True when no result came back.
                Console.WriteLine($"completed Error={DataResult?.Error ?? true}  Rows={DataResult?.Rows}");
                
                // Returning here skips the second request and the final refresh; DropDownChanged
                // refreshes right after. Existing notes are kept because _messages is not replaced
                // on this path.
                if (DataResult == null)
                {
                    _messages.Add(new DataNote("Error", "Null Data result"));
                    _showMessages = true;
                    _inProgress = false;
                    return;
                }

                // The result's Notes list becomes the message list itself, so the appends below
                // also land in DataResult.Notes.
                _messages = DataResult.Notes;
                _messages.Add(new DataNote("Info", "URL:" + DataResult.Url));
                if (DataResult.Error || DataResult.Rows == 0)
                {
                    _messages.Add(new DataNote("Error", $"No Data Returned"));
                }
                else
                {
                    _messages.Add(new DataNote("Success", $"{DataResult.Rows} rows returned"));
                }

                        (alignedFromDate, alignedToDate)=  DataResult.AlignDatesOnDayOfTheWeek(compareFromDate,   compareToDate,
                            ClientDataService.FromDate.Value, ClientDataService.ToDate.Value);

                // The pair returned by AlignDatesOnDayOfTheWeek, given the shifted range and the
                // current range, becomes the second request's dates. Every other service setting
                // keeps the value assigned for the first call.
                ClientDataService.FromDate = alignedFromDate;
                ClientDataService.ToDate = alignedToDate;
                Console.WriteLine("call2");
                // Second request: the earlier period, with the same account, measures, TOU, time
                // zone and resolution.
                DataResult2 = await ClientDataService.GetDataAsync(OrgCode);
                Console.WriteLine($"completed Error={DataResult2?.Error ?? true}  Rows={DataResult2?.Rows}");

                if (DataResult2 == null)
                {
                    _messages.Add(new DataNote("Error", "Null Data result"));
                }
                else
                {
                    // The second result's notes are appended after the first's, so the alerts show
                    // both requests in order.
                    foreach (var note in DataResult2.Notes)
                    {
                        _messages.Add(note);
                    }

                    if (DataResult2.Error || DataResult2.Rows == 0)
                    {
                        _messages.Add(new DataNote("Error", $"No Data Returned"));
                    }
                    else
                    {
                        _messages.Add(new DataNote("Success", $"{DataResult2.Rows} rows returned"));
                        // Only the second result decides success, so an error or empty first
                        // result is reported but does not keep the comparison chart from
                        // rendering.
                        _dataLoadedOk = true;
                    }
                }

                _showMessages = true;
            }
            catch (Exception x)
            {
                _messages.Add(new DataNote("Error", x.Message));
                _showMessages = true;
            }

            // Runs after both the success and the catch paths, so _inProgress is always released
            // on those paths.
            _inProgress = false;
            await InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Loads the same period for two accounts: first AccountNumber, then a fixed account
        /// string. Both results go to the comparison chart. Unlike the period comparison, a null
        /// first result does not stop the second request.
        /// </summary>
        private async Task LoadDataCompareDiffSiteSamePeriodsDemo()
        {
            _inProgress = true;
            _dataLoadedOk = false;
            Console.WriteLine("Load Data");
            await InvokeAsync(StateHasChanged);
            try
            {
                // Unlike the period comparison, the account is set before the dates; the compare
                // dates are not needed here because both requests share one range.
                ClientDataService.Account = AccountNumber;
                switch (_dateRange)
                {
                    case "Year":
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM().AddMonths(-11);
                        break;

                    case "Month":
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM();
                        break;

                    case "Week":
                        ClientDataService.ToDate = DateTime.Today.StartOfWeek().AddDays(-1);
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.StartOfWeek();
                        break;
                     case "Day":
                        ClientDataService.ToDate = DateTime.Today.AddDays(-10);
                        ClientDataService.FromDate = ClientDataService.ToDate;
                        break;
                }

                switch (_interval)
                {
                    case "Monthly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Months;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Weekly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Weeks;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Daily":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Days;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Hourly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Hours;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "30 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 30;
                        break;
                    case "15 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 15;
                        break;
                    case "5 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 5;
                        break;
                }

                ClientDataService.ProviderName = "IntervalMeterData";
                ClientDataService.Values = string.Join(",", _measures);
                ClientDataService.Tou = _tou;
                ClientDataService.TimeZone = _timeZone;
                Console.WriteLine("call");
                DataResult = await ClientDataService.GetDataAsync(OrgCode);
                Console.WriteLine($"completed Error={DataResult?.Error ?? true}  Rows={DataResult?.Rows}");
                // A null first result only adds an error note; execution continues to the second
                // request.
                if (DataResult == null)
                {
                    _messages.Add(new DataNote("Error", "Null Data result"));
                }
                else
                {
                    _messages = DataResult.Notes;
                    _messages.Add(new DataNote("Info", "URL:" + DataResult.Url));
                    if (DataResult.Error || DataResult.Rows == 0)
                    {
                        _messages.Add(new DataNote("Error", $"No Data Returned"));
                    }
                    else
                    {
                        _messages.Add(new DataNote("Success", $"{DataResult.Rows} rows returned"));
                    }
                }

                // The second request swaps only the account; dates, resolution, measures, TOU and
                // time zone stay as assigned for the first call.
                ClientDataService.Account = "1000000026";

                Console.WriteLine("call2");
                DataResult2 = await ClientDataService.GetDataAsync(OrgCode);
                Console.WriteLine($"completed Error={DataResult2?.Error ?? true}  Rows={DataResult2?.Rows}");

                if (DataResult2 == null)
                {
                    _messages.Add(new DataNote("Error", "Null Data result"));
                }
                else
                {
                    foreach (var note in DataResult2.Notes)
                    {
                        _messages.Add(note);
                    }

                    if (DataResult2.Error || DataResult2.Rows == 0)
                    {
                        _messages.Add(new DataNote("Error", $"No Data Returned"));
                    }
                    else
                    {
                        _messages.Add(new DataNote("Success", $"{DataResult2.Rows} rows returned"));
                        // As in the period comparison, only the second result can mark the load
                        // successful.
                        _dataLoadedOk = true;
                    }
                }

                _showMessages = true;
            }
            catch (Exception x)
            {
                _messages.Add(new DataNote("Error", x.Message));
                _showMessages = true;
            }

            _inProgress = false;
            await InvokeAsync(StateHasChanged);
        }

    

        /// <summary>
        /// Runs a single query for AccountNumber and the chosen range, and is the only loader that
        /// also sends the series choice. Success needs a non-null result without error and with at
        /// least one row.
        /// </summary>
        private async Task LoadData()
        {
            _inProgress = true;
            _dataLoadedOk = false;
            Console.WriteLine("Load Data");
            await InvokeAsync(StateHasChanged);
            try
            {

                ClientDataService.Account = AccountNumber;
                switch (_dateRange)
                {
                    case "Year":
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM().AddMonths(-11);
                        break;

                    case "Month":
                        ClientDataService.ToDate = DateTime.Today.EndOfPreviousMonth();
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.SOM();
                        break;

                    case "Week":
                        ClientDataService.ToDate = DateTime.Today.StartOfWeek().AddDays(-1);
                        ClientDataService.FromDate = ClientDataService.ToDate.Value.StartOfWeek();
                        break;
                    case "Day":
                        ClientDataService.ToDate = DateTime.Today.AddDays(-10);
                        ClientDataService.FromDate = ClientDataService.ToDate;
                        break;
                }

                switch (_interval)
                {
                    case "Monthly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Months;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Weekly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Weeks;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Daily":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Days;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "Hourly":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Hours;
                        ClientDataService.ResolutionSize = 1;
                        break;
                    case "30 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 30;
                        break;
                    case "15 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 15;
                        break;
                    case "5 Minute":
                        ClientDataService.ResolutionPeriod = DateTimePeriods.Minutes;
                        ClientDataService.ResolutionSize = 5;
                        break;
                }

                ClientDataService.ProviderName = "IntervalMeterData";
                // Sends the chosen series Value, which is empty when "None" was picked.
                ClientDataService.Series = _series;
                // Cleared before the request so BuildRenderTree draws the single chart even if the
                // previous load was a comparison.
                DataResult2 = null;
                ClientDataService.Values = string.Join(",", _measures);
                ClientDataService.Tou = _tou;
                ClientDataService.TimeZone = _timeZone;
                Console.WriteLine("call");
                DataResult = await ClientDataService.GetDataAsync(OrgCode);
                Console.WriteLine($"completed Error={DataResult?.Error ?? true}  Rows={DataResult?.Rows}");
                // A null result leaves the notes list as it was plus an error, and _dataLoadedOk
                // stays false, so no chart is drawn.
                if (DataResult == null)
                {
                    _messages.Add(new DataNote("Error", "Null Data result"));
                }
                else
                {
                    _messages = DataResult.Notes;
                    _messages.Add(new DataNote("Info", "URL:" + DataResult.Url));
                    if (DataResult.Error || DataResult.Rows == 0)
                    {
                        _messages.Add(new DataNote("Error", $"No Data Returned"));
                    }
                    else
                    {
                        _messages.Add(new DataNote("Success", $"{DataResult.Rows} rows returned"));
                        // Only here can a single query mark the load successful, which shows
                        // ChartComponent and lets DropDownChanged hide the messages after 5
                        // seconds.
                        _dataLoadedOk = true;
                    }
                }

                _showMessages = true;
            }
            catch (Exception x)
            {
                _messages.Add(new DataNote("Error", x.Message));
                _showMessages = true;
            }

            // Released after both the normal and the exception paths; the refresh then shows the
            // chart or the error notes.
            _inProgress = false;
            await InvokeAsync(StateHasChanged);
        }
    }
}
