/*
 * Renders a bar chart inside a GraphDisplay frame, fed either by the series the parent passes in
 * SeriesData or by a zero-filled placeholder of three series. OnParametersSetAsync chooses the
 * series before each render, and BuildRenderTree binds that choice to a MudChart with fixed month
 * labels. After the first render, if the parent has supplied no series, the component raises
 * DataRefreshRequested so the parent can load data and pass it back through SeriesData. While
 * SeriesData is null, a red "No Data" banner is drawn below the chart.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.Dashboard;

public class Graph13Month : ComponentBase, IDisposable
{
    private readonly CancellationTokenSource _timerCancellationToken = new();

    [Parameter]
    public int Width { get; set; } = 4;

    /// <summary>
    /// Assigned only in OnParametersSetAsync, which runs before the render that follows a parameter
    /// change, so BuildRenderTree always reads the series chosen for the current parameters.
    /// </summary>
    private List<ChartSeries> _series = [];

    public string[] XAxisLabels = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep" };

    /// <summary>
    /// Placeholder with nine zeros per series, one for each label in XAxisLabels, so the empty
    /// chart still draws its axes and legend.
    /// </summary>
    private List<ChartSeries> EmptyData = new List<ChartSeries>
    {
         new ChartSeries() { Name = "Peak", Data = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 } },
         new ChartSeries() { Name = "Off peak", Data = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 } },
         new ChartSeries() { Name = "Shoulder", Data = new double[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 } }
    };

    [Parameter]
    public List<ChartSeries>? SeriesData { get; set; } = null;

    [Parameter]
    public EventCallback DataRefreshRequested { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GraphDisplay>(0);
        builder.AddComponentParameter(1, "Width", Width);
        // The sequence numbers here are fixed literals that the renderer uses to match frames
        // between renders, so keep them unique and in source order when editing.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(display =>
        {
            display.OpenElement(3, "div");
            display.OpenComponent<MudChart>(4);
            display.AddComponentParameter(5, "ChartType", ChartType.Bar);
            display.AddComponentParameter(6, "ChartSeries", _series);
            display.AddComponentParameter(7, "XAxisLabels", XAxisLabels);
            display.AddComponentParameter(8, "Width", "100%");
            display.AddComponentParameter(9, "Height", "350px");
            display.CloseComponent();
            display.CloseElement();
            // Tests SeriesData rather than _series, because _series falls back to EmptyData and is
            // never null once parameters are set.
            if (SeriesData == null)
            {
                display.AddMarkupContent(10, "<div style=\"background-color:red;color:white\">No Data</div>");
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Runs only once, on the first render, so if the parent answers without setting
        // SeriesData, no second request is made.
        if (firstRender && SeriesData == null)
        {
            await DataRefreshRequested.InvokeAsync();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Falls back to the zero placeholder so the chart always receives a series list.
        _series = this.SeriesData ?? this.EmptyData;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    public class GraphDataRefreshEventArgs()
    {
        public Result ReturnedData { get; set; } = new();

        public class Result()
        {
            public bool DataAvailable { get; set; } = false;
            public decimal? Price { get; set; } = null;
            public DateTime? LastUpdated { get; set; } = null;
        }
    }
}
