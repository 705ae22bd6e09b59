/*
 * Renders a DataResult's three-dimensional traces with Plotly, in the browser only, under
 * WebAssembly with no prerender. OnInitialized sets a responsive config, a layout with the
 * result's titles and dark-palette colours from the cascaded MudTheme, and the traces from
 * Get3D_Chart; this layout sets no bar mode. BuildRenderTree feeds the three fields to PlotlyChart
 * and keeps them in step through its Changed callbacks. Everything is built once per instance, and
 * the other lifecycle methods only log.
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
public class ThreeDChart : ComponentBase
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
        // A null result, or one with Error set, produces no markup at all.
        if (DataResult is { Error: false })
        {
            builder.OpenComponent<PlotlyChart>(0);
            // The chart height follows the viewport: 100vh minus 200px, with a floor of 350px, so
            // a 768px-tall window gives 568px.
            builder.AddComponentParameter(1, "style", "height:calc(100vh - 200px); min-height: 350px");
            builder.AddComponentParameter(2, "Id", ChartId);
            builder.AddComponentParameter(3, "Config", _config);
            builder.AddComponentParameter(4, "ConfigChanged", EventCallback.Factory.Create<Config>(this, value => _config = value));
            builder.AddComponentParameter(5, "Layout", _layout);
            builder.AddComponentParameter(6, "LayoutChanged", EventCallback.Factory.Create<Layout>(this, value => _layout = value));
            builder.AddComponentParameter(7, "Data", _data);
            builder.AddComponentParameter(8, "DataChanged", EventCallback.Factory.Create<IList<ITrace>>(this, value => _data = value));
            // The reference callback runs after render and stores the PlotlyChart instance in
            // _chart.
            builder.AddComponentReferenceCapture(9, value => _chart = (PlotlyChart)value);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Blazor calls this only once per instance, so a DataResult set later by the parent is not
    /// reflected in the layout or traces.
    /// </summary>
    protected override void OnInitialized()
    {
        Console.WriteLine("OnInitialized - start ");
        Console.WriteLine($"DataResult is {(DataResult is null ? "NULL" : " not null ")}"); 

        _config = new Config
        {
            Responsive = true
        };

        // A null DataResult leaves the layout and traces at their empty defaults, so a later
        // result without an error would render an untitled, empty chart.
        if (DataResult is not null)
        {
        // Reading Theme.PaletteDark requires a cascaded MudTheme and throws without one; the paper
        // and plot backgrounds share the Surface colour.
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
            ]
        };

       _data = DataResult.Get3D_Chart();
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
        /// <summary>
        /// Passing false turns off prerendering, so this component's lifecycle runs only in the
        /// browser.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
    }
}
