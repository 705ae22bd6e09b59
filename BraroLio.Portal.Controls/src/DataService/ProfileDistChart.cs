/*
 * Draws a DataResult's profile distribution as a grouped Plotly chart in the browser, under
 * WebAssembly and without prerendering. Setup happens once in OnInitialized: a responsive config,
 * a layout titled from the result and coloured from the cascaded MudTheme dark palette, and the
 * traces from GetProfileDistChart. BuildRenderTree binds these three fields to PlotlyChart in both
 * directions, so changes the chart reports replace them. Parameter changes after setup are only
 * logged and do not rebuild the chart.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Client.Extensions;

namespace BraroLio.Portal.Controls.DataService;

[InteractiveWebAssemblyNoPrerender]
public class ProfileDistChart : ComponentBase
{
    [Parameter] public string ChartId { get; set; } = string.Empty;
    [Parameter] public DataResult? DataResult { get; set; }

    [CascadingParameter] MudTheme Theme { get; set; }

    private PlotlyChart _chart;

    private Config _config = new Config();
    private Layout _layout = new Layout();
    private IList<ITrace> _data = new List<ITrace>();    

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null DataResult and one with Error set both render an empty component, so a failing
        // result shows neither a chart nor a message.
        if (DataResult is { Error: false })
        {
            builder.OpenComponent<PlotlyChart>(0);
            // The height tracks the viewport minus 200px with a 350px floor; for example, a 1080px
            // viewport gives an 880px chart.
            builder.AddComponentParameter(1, "style", "height:calc(100vh - 200px); min-height: 350px");
            builder.AddComponentParameter(2, "Id", ChartId);
            builder.AddComponentParameter(3, "Config", _config);
            builder.AddComponentParameter(4, "ConfigChanged", EventCallback.Factory.Create<Config>(this, value => _config = value));
            builder.AddComponentParameter(5, "Layout", _layout);
            builder.AddComponentParameter(6, "LayoutChanged", EventCallback.Factory.Create<Layout>(this, value => _layout = value));
            builder.AddComponentParameter(7, "Data", _data);
            builder.AddComponentParameter(8, "DataChanged", EventCallback.Factory.Create<IList<ITrace>>(this, value => _data = value));
            // _chart receives the PlotlyChart instance once it has rendered, and stays null until
            // then or if the chart is never rendered.
            builder.AddComponentReferenceCapture(9, value => _chart = (PlotlyChart)value);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Blazor calls this once, before the first render, so the fields are ready when
    /// BuildRenderTree first reads them; a DataResult that arrives later never reaches the layout
    /// or traces.
    /// </summary>
    protected override void OnInitialized()
    {
        Console.WriteLine("OnInitialized - start ");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}"); 

        _config = new Config
        {
            Responsive = true
        };

        if (DataResult is not null)
        {
        // Needs a cascaded MudTheme, because Theme is null without one and reading its palette
        // throws. BarMode Group places the bars of one category side by side.
        _layout = new Layout
        {
            Title = new Plotly.Blazor.LayoutLib.Title {
                Text = DataResult.Title ?? string.Empty
            },
            PaperBgColor = Theme.PaletteDark.Surface.ToString(),
            PlotBgColor = Theme.PaletteDark.Surface.ToString(),
            Font = new Plotly.Blazor.LayoutLib.Font { Color = Theme.PaletteDark.TextPrimary.ToString() },    
            YAxis = [
                new Plotly.Blazor.LayoutLib.YAxis {
                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title {
                        Text = DataResult.YAxisTitle
                    }
                }
            ],
            BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Group
        };

       // The traces are built only for a non-null result, so a null one leaves them as the empty
       // list the field started with.
       _data = DataResult.GetProfileDistChart();
        }

         base.OnInitialized();
        Console.WriteLine("OnInitialized - end  ");
    }

    protected override async Task OnInitializedAsync()
    {
        Console.WriteLine("OnInitializedAsync - start ");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}"); 

        await base.OnInitializedAsync();
         Console.WriteLine("OnInitializedAsync - end ");
    }

    protected override void OnParametersSet()
    {
        Console.WriteLine("On ParamSet - start ");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}"); 

         base.OnParametersSet();
         Console.WriteLine("onParamSet End  ");
    }

    protected override async Task OnParametersSetAsync()
    {
        Console.WriteLine("OnParamSetAsync - start ");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}");

        await base.OnParametersSetAsync();
         Console.WriteLine("OnParamSetAsync - end  ");
    }

    protected override async Task OnAfterRenderAsync(bool firstRender) 
    {
        Console.WriteLine($"OnAfterRenderAsync - start {firstRender}");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}"); 

        await base.OnAfterRenderAsync(firstRender);
        Console.WriteLine("OnAfterRenderAsync - end ");
    }

    private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
