/*
 * Renders a placeholder Plotly bar chart with a "No data available" alert layered over it.
 * OnParametersSetAsync copies the range's two dates and calls GenerateGraph, which builds two
 * zero-height bars, adjusts the axes in the Layout instance it was given and sets _pendingReact.
 * OnAfterRenderAsync then uses that flag to push the rebuilt data to the already drawn chart
 * through React. The first render draws from the parameters directly, so it only clears the flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.XAxisLib;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Controls.GeneralControls;
using Layout = Plotly.Blazor.Layout;

namespace BraroLio.Portal.Controls.DataService;

public class AlsalioEmptyGraph : ComponentBase
{
    /// <summary>
    /// Rendered as a style element, these rules apply to the whole page. They hide Plotly's modebar
    /// and centre the alert over the chart.
    /// </summary>
    private const string ChartStyles = @"<style>
    .modebar {
        display: none !important;
    }

    .data-service-chart-tooltip-container {
        position: absolute;
        left: 3px;
        top: 3px;
        z-index: 100;
    }

    .data-service-chart-loader-container {
        display: flex;
        justify-content: center;
        align-items: center;
    }

    .data-service-chart-alert-container {
        position: absolute;
        right: 40%;
        top: 43%;
        z-index: 100;
    }

    .data-service-chart-container {
        position: relative;
    }
</style>";

    [Parameter] public string ChartId { get; set; } = Guid.NewGuid().ToString("N");
    [Parameter] public Config Config { get; set; } = new Config();
    [Parameter] public Layout Layout { get; set; } = new Layout();
    [Parameter] public DateRangeWithText DateRange { get; set; } = new();

    private DateTime _startDate;
    private DateTime _endDate;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "data-service-chart-container");
        builder.OpenComponent<PlotlyChart>(2);
        builder.AddComponentParameter(3, "Id", ChartId);
        builder.AddComponentParameter(4, "style", "min-height:600px");
        builder.AddComponentParameter(5, "Config", Config);
        builder.AddComponentParameter(6, "Layout", Layout);
        builder.AddComponentParameter(7, "Data", EmptyData);
        // Keeps the rendered chart instance so OnAfterRenderAsync can call React on it.
        builder.AddComponentReferenceCapture(8, value => _emptyChart = (PlotlyChart)value);
        builder.CloseComponent();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "data-service-chart-alert-container");
        builder.OpenComponent<AlsalioAlert>(12);
        builder.AddComponentParameter(13, "Severity", MudBlazor.Severity.Normal);
        builder.AddComponentParameter(14, "NoIcon", true);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(16, "No data available")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, ChartStyles);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        _startDate = DateRange.FromDate;
        _endDate = DateRange.ToDate;
        GenerateGraph();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            _pendingReact = false;
            return;
        }

        // React runs at most once for each GenerateGraph call. Renders with no new data skip it.
        if (_pendingReact && _emptyChart != null)
        {
            _pendingReact = false;
            await _emptyChart.React();
        }
    }

    private void GenerateGraph()
    {
        // FromDate and ToDate become the two x values, one bar each.
        List<DateTime> x = new(){_startDate, _endDate};

        // Trace X values are a list of objects, so each DateTime is boxed.
        var xValues = x?.Select(date => date).Cast<object>().ToList();

        EmptyData = new List<ITrace>()
        {
            new Bar()
            {
                X = xValues,
                Y = new List<object>() { 0, 0 }
            }
        };
        SetLayout();
        _pendingReact = true;
        StateHasChanged();
    }

    public void SetLayout()
    {
        // These checks guarantee that index 0 exists before the axes are written below. Changes
        // land on the caller's Layout object, since it is mutated in place.
        if (Layout.XAxis == null)
            Layout.XAxis = new List<XAxis>();

        if (Layout.XAxis.Count == 0)
            Layout.XAxis.Add(new XAxis());


        if (Layout.YAxis == null)
            Layout.YAxis = new List<YAxis>();

        if (Layout.YAxis.Count == 0)
            Layout.YAxis.Add(new YAxis());

        // On a category axis each date is a separate, evenly spaced label, so the two bars sit
        // side by side however far apart the dates are.
        Layout.XAxis[0].Type = TypeEnum.Category;

        // Since every bar is 0, the axis range is fixed so a scale still shows. Tick positions 0
        // to 4 are labelled 1 to 5; for example, position 0 reads "1".
        Layout.YAxis[0].Range = new List<object> { 0,  4};
        Layout.YAxis[0].TickMode = Plotly.Blazor.LayoutLib.YAxisLib.TickModeEnum.Array;
        Layout.YAxis[0].TickVals = new List<object> { 0, 1, 2, 3, 4 };
        Layout.YAxis[0].TickText = new List<object> { 1, 2, 3, 4, 5};

    }

    private IList<ITrace> EmptyData { get; set; } = new List<ITrace>();
    /// <summary>
    /// The initial instance is never rendered; the reference capture replaces it on the first
    /// render.
    /// </summary>
    private PlotlyChart? _emptyChart = new PlotlyChart();
    private bool _pendingReact;
}
