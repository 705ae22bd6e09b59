/*
 * Renders a Plotly area chart from a supplied DataResult. When the component first initializes, it
 * builds a responsive config and a layout coloured and titled from the theme and the result. It
 * then takes the traces from GetLineGraph and makes every scatter trace among them fill down to
 * the trace before it. Traces of other types are left as returned. The remaining lifecycle
 * overrides only log start and end lines around the base call, each noting whether DataResult is
 * set.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;

public partial class DateTimeSeriesAreaChart
{
    private Config _config = new Config();

    private Layout _layout = new Layout();

    private IList<ITrace> _data = new List<ITrace>();

    private PlotlyChart? _chart { get; set; }

    [Parameter]
    public DataResult? DataResult { get; set; }

    [Parameter]
    public string ChartId { get; set; } = string.Empty;

    [CascadingParameter]
    private MudBlazor.MudTheme Theme { get; set; } = default!;

    /// <summary>
    /// Runs once per component instance, so a later change to DataResult or Theme does not rebuild
    /// the layout or refill the traces. DataResult and Theme are dereferenced without null checks.
    /// </summary>
    protected override void OnInitialized()
    {
        Console.WriteLine("OnInitialized - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        _config = new Config
        {
            Responsive = true
        };
        // Background and font colours always use the dark palette. A null Title becomes an empty
        // string, while YAxisTitle is used as it is.
        _layout = new Layout
        {
            Title = new Plotly.Blazor.LayoutLib.Title
            {
                Text = DataResult!.Title ?? string.Empty
            },
            PaperBgColor = Theme.PaletteDark.Surface.ToString(),
            PlotBgColor = Theme.PaletteDark.Surface.ToString(),
            Font = new Plotly.Blazor.LayoutLib.Font
            {
                Color = Theme.PaletteDark.TextPrimary.ToString()
            },
            YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>
            {
                new()
                {
                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title { Text = DataResult!.YAxisTitle }
                }
            }
        };

        _data = DataResult!.GetLineGraph();

        // Fills are set in place on the trace objects held in _data. Plotly's tonexty fills each
        // scatter down to the previous trace in the list, so list order decides the bands. With
        // traces A then B, A fills to the x axis and B fills the gap between A and B.
        foreach (ITrace trace in _data)
        {
            if (trace is Scatter scatter)
            {
                scatter.Fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
            }
        }

        base.OnInitialized();
        Console.WriteLine("OnInitialized - end  ");
    }

    protected override async Task OnInitializedAsync()
    {
        Console.WriteLine("OnInitializedAsync - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        await base.OnInitializedAsync();
        Console.WriteLine("OnInitializedAsync - end ");
    }

    /// <summary>
    /// Runs on each parameter update, but the chart data is not rebuilt, so only the log reflects
    /// new values.
    /// </summary>
    protected override void OnParametersSet()
    {
        Console.WriteLine("On ParamSet - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

        base.OnParametersSet();
        Console.WriteLine("onParamSet End  ");
    }

    protected override async Task OnParametersSetAsync()
    {
        Console.WriteLine("OnParamSetAsync - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        await base.OnParametersSetAsync();
        Console.WriteLine("OnParamSetAsync - end  ");
    }

    /// <summary>
    /// firstRender is true only on the first render, and it is used here only in the log.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        Console.WriteLine($"OnAfterRenderAsync - start {firstRender}");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        await base.OnAfterRenderAsync(firstRender);
        Console.WriteLine("OnAfterRenderAsync - end ");
    }
}
