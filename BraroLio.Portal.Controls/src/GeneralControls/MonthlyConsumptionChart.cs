/*
 * Builds a stacked monthly energy-consumption bar chart, one bar trace per tariff category and a
 * generation line on a second y-axis, and hands it to AlsalioBarChart inside a grid item. Every
 * parameter update calls GetMonthlyList, which rebuilds _monthlyConsumptionChartData from the
 * parallel per-month lists before the next render. The built data takes one of three forms: an
 * empty trace list when every consumption list is null, a full set of traces when all seven lists
 * have items, and null in every other case.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plotly.Blazor;
using Plotly.Blazor.Traces;

namespace BraroLio.Portal.Controls.GeneralControls;

public class MonthlyConsumptionChart : AlsalioControlComponentBase
{
    /// <summary>
    /// Replaced on every parameter update: an empty list, a list of traces, or null, as chosen in
    /// GetMonthlyList.
    /// </summary>
    private List<ITrace>? _monthlyConsumptionChartData;

    /// <summary>
    /// The grid item spans the full width at xs and sm, and Md columns from md up. The chart
    /// settings are constants except the toolbar flag, tooltip, colours and data.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AlsalioGridItem>(0);
        __builder.AddAttribute(1, "xs", 12);
        __builder.AddAttribute(2, "sm", 12);
        __builder.AddAttribute(3, "md", Md);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<AlsalioBarChart>(5);
            __builder2.AddAttribute(6, "MinHeight", "400px");
            __builder2.AddAttribute(7, "BarMode", global::Plotly.Blazor.LayoutLib.BarModeEnum.Stack);
            __builder2.AddAttribute(8, "DownloadImageFileName", "Monthly_Consumption");
            __builder2.AddAttribute(9, "ShowToolBar", (global::System.Boolean)(ShowToolbar));
            __builder2.AddAttribute(10, "YTitle", "kWh");
            __builder2.AddAttribute(11, "YTitle2", "Generation");
            __builder2.AddAttribute(12, "EnableDataDownload", false);
            __builder2.AddAttribute(13, "Title", "Monthly Consumption");
            __builder2.AddAttribute(14, "HoverTemplate", "%{label}, %{value}(kWh)");
            // A null list and an empty list are both passed through as they are, so AlsalioBarChart
            // can get either one depending on the branch taken in GetMonthlyList.
            __builder2.AddAttribute(15, "Data", (global::System.Collections.Generic.List<global::Plotly.Blazor.ITrace>?)(_monthlyConsumptionChartData));
            __builder2.AddAttribute(16, "ToolTip", (global::System.String?)(ToolTip));
            __builder2.AddAttribute(17, "ColorWay", (global::System.Collections.Generic.List<global::System.Object>?)(ComponentColorsList));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    #pragma warning restore 1998

    /// <summary>
    /// Months for the x-axis. Each entry is paired by index with the same position in every
    /// consumption list and in TotalConsumptions.
    /// </summary>
    [Parameter]
    public List<DateTime>? TimeList { get; set; }
    [Parameter]
    public List<decimal>? GenerationConsumptions { get; set; }
    [Parameter]
    public List<decimal>? PeakConsumptions { get; set; }
    [Parameter]
    public List<decimal>? OffPeakConsumptions { get; set; }
    [Parameter]
    public List<decimal>? ShoulderConsumptions { get; set; }
    [Parameter]
    public List<decimal>? FlatConsumptions { get; set; }
    [Parameter]
    public List<decimal>? ControlledLoadConsumptions { get; set; }
    [Parameter]
    public List<decimal>? OtherConsumptions { get; set; }
    /// <summary>
    /// Strings shown as the "Total" line in each bar's hover text, matched to bars by month index.
    /// </summary>
    [Parameter]
    public List<string>? TotalConsumptions { get; set; }
    [Parameter]
    public List<object>? ComponentColorsList { get; set; }
    [Parameter]
    public string? ToolTip { get; set; }
    [Parameter]
    public bool ShowToolbar { get; set; } = true;
    /// <summary>
    /// Grid columns used from the md breakpoint up. Defaults to 6.
    /// </summary>
    [Parameter]
    public int Md { get; set; } = 6;

    /// <summary>
    /// Runs synchronously each time parameters are set, so the traces always match the latest
    /// inputs before rendering.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        GetMonthlyList();
        return base.OnParametersSetAsync();
    }

    private void GetMonthlyList()
    {
        // Each date becomes its abbreviated month name and two-digit year ("MMM-yy", current
        // culture). If TimeList is null, monthlyList is null and every trace gets a null X.
        var monthlyList = TimeList?.Select(date => date.ToString("MMM-yy")).Cast<object>().ToList();

        // Every consumption list is null, so the chart gets an empty trace list and no series.
        if ((PeakConsumptions == null && OffPeakConsumptions == null && ShoulderConsumptions == null && FlatConsumptions == null && ControlledLoadConsumptions == null && OtherConsumptions == null && GenerationConsumptions == null))
        {
            _monthlyConsumptionChartData = new List<ITrace>();
            return;
        }

        // A lifted comparison such as null?.Count > 0 is false, so this branch needs all seven
        // lists to be non-null and non-empty. For example, a null PeakConsumptions with the other
        // six filled goes to the else branch and sets the data to null.
        if (PeakConsumptions?.Count > 0
            && OffPeakConsumptions?.Count > 0
            && ShoulderConsumptions?.Count > 0
            && FlatConsumptions?.Count > 0
            && ControlledLoadConsumptions?.Count > 0
            && OtherConsumptions?.Count > 0
            && GenerationConsumptions?.Count > 0)
        {
            // Traces are added in this fixed order: Off-Peak, Peak, Shoulder, Controlled Load,
            // Flat, Other, then Generation. That order sets the stacking order of the bars.
            _monthlyConsumptionChartData = new List<ITrace>();

            // A series whose values are all zero is left out, so it has no bar segment or legend
            // entry. The ?. and ?? fallbacks on Y below never apply here, because the check above
            // proved each list non-null.
            if (OffPeakConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = OffPeakConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Off-Peak",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            if (PeakConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = PeakConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Peak",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            if (ShoulderConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = ShoulderConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Shoulder",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            if (ControlledLoadConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = ControlledLoadConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Controlled Load",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            if (FlatConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = FlatConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Flat",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            if (OtherConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Bar
                {
                    X = monthlyList,
                    Y = OtherConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Other",
                    HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)",
                });
            }

            // Generation is drawn as a scatter trace on the secondary axis "y2" rather than
            // stacked with the consumption bars, and its hover text has no total.
            if (GenerationConsumptions.Any(num => num != 0))
            {
                _monthlyConsumptionChartData.Add(new Scatter
                {
                    X = monthlyList,
                    Y = GenerationConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                    Name = "Generation",
                    YAxis = "y2",
                });
            }
        }
        else
        {
            _monthlyConsumptionChartData = null;
        }
    }
}
