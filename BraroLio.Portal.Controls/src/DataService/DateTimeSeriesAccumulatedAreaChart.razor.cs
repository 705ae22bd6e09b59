/*
 * Renders a Plotly chart from a supplied DataResult. When the component first initializes, it
 * builds a responsive config, a layout coloured from the cascaded MudBlazor theme and titled from
 * the result, and the trace list returned by GetAccumulatedAreaGraph. The other lifecycle
 * overrides only write start and end lines around the base call, each noting whether DataResult is
 * set. Those lines show in the console the order Blazor runs the hooks in.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;

public partial class DateTimeSeriesAccumulatedAreaChart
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
    /// the title, colours or traces. DataResult and Theme must already be set here, because both
    /// are dereferenced without null checks.
    /// </summary>
    protected override void OnInitialized()
    {
        Console.WriteLine("OnInitialized - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        _config = new Config
        {
            Responsive = true
        };
        // Paper, plot and font colours always come from the dark palette, whatever mode the theme
        // is in. A null Title becomes an empty string, while YAxisTitle is passed through as it
        // is.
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

        // The traces are stored unchanged; this method adds no styling to them.
        _data = DataResult!.GetAccumulatedAreaGraph();
        base.OnInitialized();
        Console.WriteLine("OnInitialized - end  ");
    }

    /// <summary>
    /// Blazor calls this after OnInitialized, and its log lines appear after the ones written
    /// there.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Console.WriteLine("OnInitializedAsync - start ");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        await base.OnInitializedAsync();
        Console.WriteLine("OnInitializedAsync - end ");
    }

    /// <summary>
    /// Runs on every parameter update as well as the first. Because nothing is rebuilt here, new
    /// parameter values only reach the log.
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
    /// firstRender is true only on the first render, and nothing here uses it beyond the log line.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        Console.WriteLine($"OnAfterRenderAsync - start {firstRender}");
        Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
        await base.OnAfterRenderAsync(firstRender);
        Console.WriteLine("OnAfterRenderAsync - end ");
    }
}
