/*
 * Shows each heat-map trace of a data result in its own Plotly chart, laid out as wrapping flex
 * boxes. OnInitialized builds a shared config and dark-palette layout and gets the traces and a
 * grid description from GetHeatMap. It then picks box width and chart height from the trace count.
 * BuildRenderTree emits one chart per trace, each with a one-element trace list and the shared
 * config and layout. The trace list and the count are set together, and rendering indexes the list
 * up to that count. The other lifecycle overrides only log, so the charts reflect the parameters
 * seen at initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Controls.DataService
{
    using Plotly.Blazor.LayoutLib;
    using BraroLio.Portal.Client.Extensions;
    using System;
    using System.Collections.Generic;
    using global::Plotly.Blazor;
    using global::Plotly.Blazor.Traces.HeatMapLib;
    using System.Threading.Tasks;
    using Title = Plotly.Blazor.LayoutLib.Title;
    using Plotly.Blazor.Traces;
    using BraroLio.Portal.Model.Models.DataServices;
    using global::Plotly.Blazor.LayoutLib.GridLib;

    /// <summary>
    /// Nothing is drawn unless DataResult is present and its Error is false.
    /// </summary>
    [HeatMapChart.ClientRenderModeAttribute]
    public class HeatMapChart : ComponentBase
    {

        /// <summary>
        /// Source of the title, the y axis title and every heat-map trace; it must be set before
        /// initialization.
        /// </summary>
        [Parameter]
        public DataResult? DataResult { get; set; }

        /// <summary>
        /// Base element id: the first chart uses it as is, and later charts add an index suffix.
        /// </summary>
        [Parameter]
        public string ChartId { get; set; } = string.Empty;

        /// <summary>
        /// MudBlazor theme access
        /// </summary>
        [CascadingParameter]
        private MudTheme? Theme { get; set; }

        /// <summary>
        /// Allocated with one slot per chart in OnInitialized.
        /// </summary>
        private PlotlyChart[] _chart = Array.Empty<PlotlyChart>();

        private Config _config = new ();
        private Layout _layout = new ();

        /// <summary>
        /// Heat-map traces from GetHeatMap, one per rendered chart.
        /// </summary>
        private IList<ITrace> _data = new List<ITrace>();

        /// <summary>
        /// Equals _data.Count after OnInitialized, and the render loop reads _data up to this
        /// index.
        /// </summary>
        private int _chartCount;
        /// <summary>
        /// 12 divided by the chart count for one to three charts and 3 for four or more, e.g. three
        /// charts give 4; zero charts also give 12.
        /// </summary>
        private int _gridWidth = 12;
        /// <summary>
        /// Inline style of each chart's wrapper box, built in OnInitialized from the chart count.
        /// </summary>
        private string _divStyle = string.Empty;
        /// <summary>
        /// The initial value matches the one-chart case; OnInitialized sets it again for the actual
        /// count.
        /// </summary>
        private string _graphHeight = "height:calc(100vh - 200px); min-height: 350px";

        /// <summary>
        /// Sequence numbers repeat on each loop pass, which Blazor allows for frames built in a
        /// loop; with no key set, charts are matched by position.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if(!DataResult?.Error ?? false)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "style", "display:flex; flex-direction:row; flex-wrap:wrap;  justify-content:flex-start");

                // With zero traces the loop does not run, and only the empty flex container is
                // emitted.
                for (int i = 0; i < _chartCount; i++)
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "style", _divStyle);
                    __builder.OpenComponent<PlotlyChart>(4);
                    // Each chart gets a fresh one-element array with only its own trace, so no two
                    // traces share a plot.
                    __builder.AddComponentParameter(5, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IList<ITrace>>(new[] { _data[i] }));
                    __builder.AddComponentParameter(6, "style", _graphHeight);
                    // The first chart keeps ChartId; later charts append their index so the element
                    // ids stay distinct.
                    __builder.AddComponentParameter(7, "Id", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(i == 0 ? this.ChartId : $"{this.ChartId}_{i}"));
                    // All charts receive the same config and layout objects, so they show the same
                    // title and axis title. A layout one chart reports through LayoutChanged
                    // replaces the one passed to every chart on the next render.
                    __builder.AddComponentParameter(8, "Config", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Plotly.Blazor.Config>(this._config));
                    __builder.AddComponentParameter(9, "ConfigChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Plotly.Blazor.Config>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Plotly.Blazor.Config>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _config = __value, _config))));
                    __builder.AddComponentParameter(10, "Layout", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Plotly.Blazor.Layout>(this._layout));
                    __builder.AddComponentParameter(11, "LayoutChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Plotly.Blazor.Layout>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Plotly.Blazor.Layout>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _layout = __value, _layout))));
                    __builder.CloseComponent();

                    __builder.CloseElement();
                }
                __builder.CloseElement();
        
            }
        }

        protected override void OnInitialized()
        {
            // Timestamps include milliseconds so the order of lifecycle steps can be read from the
            // console.
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} OnInitialized - start ");

            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} DataResult is {(DataResult == null ? "NULL" : " not null ")}");

            _config = new Config
            {
                Responsive = true
            };

            // The layout is shared by every chart; its colors come from the dark palette, and a
            // missing cascading Theme throws at the ! dereference.
            _layout = new Layout
            {
                Title = new Title
                {
                    Text = DataResult!.Title ?? string.Empty
                },
                PaperBgColor = Theme!.PaletteDark.Surface.ToString(),
                PlotBgColor = Theme.PaletteDark.Surface.ToString(),
                Font = new Plotly.Blazor.LayoutLib.Font
                {
                    Color = Theme.PaletteDark.TextPrimary.ToString()
                },

                YAxis = new List<YAxis>
                {
                    new()
                    {
                        Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                        {
                            Text = DataResult.YAxisTitle
                        }
                    }
                }
            };

            (_data, var grid) = DataResult!.GetHeatMap();

            // The count is taken right after the tuple from GetHeatMap replaces _data, so the two
            // stay in step; the tuple's grid value is only written to the log below.
            _chartCount = _data.Count;

            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} Data {_data.Count} charts  {_chartCount} ");
            // One slot per chart, sized from the same count the render loop uses.
            _chart = new PlotlyChart[_chartCount];

            // Zero and one chart share the full-size case: a 90% wide box with viewport height
            // less 200px and a 350px floor.
            if (_chartCount <= 1)
            {
                _gridWidth = 12;
                _graphHeight = "height:calc(100vh - 200px); min-height: 350px";
                _divStyle = "width:90%;height:calc(100vh - 200px); min-height: 350px; ";
            }
            else if (_chartCount == 2)
            {
                // Two charts are 40% wide each, and their height is half the viewport less 200px,
                // so any viewport under 1100px tall falls back to the 350px minimum.
                _gridWidth = 6;
                _graphHeight = "height:calc(50vh - 200px); min-height: 350px";
                _divStyle = "width:40%;height:calc(50vh - 200px); min-height: 350px";
            }
            else if(_chartCount == 3)
            {
                // Three charts use a fixed 350px height; three 30% boxes plus 22px of margin and
                // border each fit on one row once the container is at least 660px wide.
                _gridWidth = 4;
                _graphHeight = "height:350px; min-height: 350px";
                _divStyle = "width:30%;height:350px; min-height: 350px";
            }else if (_chartCount == 4) {
                // Four 22% boxes leave 12% for 88px of margin and border, so they share a row in a
                // container about 734px wide or more.
                _gridWidth = 3;
                _graphHeight = "height:350px; min-height: 350px";
                _divStyle = "width:22%;height:350px; min-height: 350px";
            }
            else
            {
                // Five or more 20% boxes already fill the row before margins, so at most four fit
                // per row and the rest wrap.
                _gridWidth = 3;
                _graphHeight = "height:350px; min-height: 350px";
                _divStyle = "width:20%;height:350px; min-height: 350px";
            }
            // Appended for every count: it adds a 10px margin and a 1px white border, 22px extra
            // on each box's width.
            _divStyle += ";margin: 10px; border:1px solid white;";

            // Logs the grid reported by GetHeatMap next to the chosen width and height values.
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} grid {grid.Columns} {grid.Rows} {_gridWidth} {_graphHeight}");
            base.OnInitialized();

            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} OnInitialized - end  ");
        }

        /// <summary>
        /// Only logs around the base call.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Console.WriteLine("OnInitializedAsync - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
            await base.OnInitializedAsync();

            Console.WriteLine("OnInitializedAsync - end ");
        }

        /// <summary>
        /// Runs on each parameter update without recomputing traces or styles.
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
        /// Logs whether this is the first render, then defers to the base.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            Console.WriteLine($"OnAfterRenderAsync - start {firstRender}");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

            await base.OnAfterRenderAsync(firstRender);
            Console.WriteLine("OnAfterRenderAsync - end ");
        }

        /// <summary>
        /// Renders the component interactively in WebAssembly without prerendering
        /// </summary>
        private sealed class ClientRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }


    }
}
