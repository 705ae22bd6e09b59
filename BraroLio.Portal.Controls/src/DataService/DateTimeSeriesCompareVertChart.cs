/*
 * Stacks two data results in one Plotly chart as two rows that share a single date-time x axis,
 * each row with its own y axis. OnInitialized builds the config, a dark-palette layout with a
 * two-row coupled grid and the combined trace list once, sending every Scatter trace of the second
 * result to axis y2. BuildRenderTree passes those fields to a PlotlyChart and takes back any
 * changes through its callbacks. The remaining lifecycle overrides only log and call the base
 * class. Parameters must therefore be complete at initialization, and later changes do not redraw
 * the data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Controls.DataService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Plotly.Blazor;
    using global::Plotly.Blazor.LayoutLib;
    using global::Plotly.Blazor.Traces;
    using System.Threading.Tasks;
    using global::Plotly.Blazor.LayoutLib.GridLib;
    using BraroLio.Portal.Client.Extensions;
    using BraroLio.Portal.Model.Models.DataServices;
    using Title = Plotly.Blazor.LayoutLib.Title;

    /// <summary>
    /// Compare two datasets over a datetime scale on the x axis
    /// </summary>
    [DateTimeSeriesCompareVertChart.ClientRenderModeAttribute]
    public class DateTimeSeriesCompareVertChart : ComponentBase
    {

        /// <summary>
        /// Primary result: it provides the chart title and the top-row traces, and its Error flag
        /// alone decides whether the chart renders.
        /// </summary>
        [Parameter]
        public DataResult? DataResult { get; set; }

        /// <summary>
        /// Second result, drawn in the bottom row; it is dereferenced without a check in
        /// OnInitialized.
        /// </summary>
        [Parameter]
        public DataResult? DataResult2 { get; set; }


        /// <summary>
        /// Used unchanged as the PlotlyChart Id.
        /// </summary>
        [Parameter]
        public string ChartId { get; set; } = string.Empty;

        /// <summary>
        /// MudBlazor theme access
        /// </summary>
        [CascadingParameter]
        private MudTheme? Theme { get; set; }

        /// <summary>
        /// Filled by the reference capture after the chart renders.
        /// </summary>
        private PlotlyChart? _chart;

        /// <summary>
        /// These defaults are replaced in OnInitialized before the first render, and may later be
        /// replaced by the chart through the change callbacks.
        /// </summary>
        private Config _config = new ();
        private Layout _layout = new ();
        private IList<ITrace> _data = new List<ITrace>();



        /// <summary>
        /// Renders a single PlotlyChart or nothing; the fixed sequence numbers 0 to 9 let Blazor
        /// diff the frames across renders.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
           // A null DataResult gives a null bool, which ?? turns into false, so the chart is
           // skipped both then and when Error is true.
           if (!DataResult?.Error ?? false)
            {
                __builder.OpenComponent<global::Plotly.Blazor.PlotlyChart>(0);
                // One height covers both rows, e.g. a 900px-tall viewport gives 700px shared by
                // the top and bottom plots.
                __builder.AddComponentParameter(1, "style", "height:calc(100vh - 200px); min-height: 350px");
                __builder.AddComponentParameter(2, "Id", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.ChartId));
                __builder.AddComponentParameter(3, "Config", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Plotly.Blazor.Config>(this._config));
                // Writing the chart's value back into _config keeps the next render from passing
                // the older object.
                __builder.AddComponentParameter(4, "ConfigChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Plotly.Blazor.Config>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Plotly.Blazor.Config>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _config = __value, _config))));
                __builder.AddComponentParameter(5, "Layout", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Plotly.Blazor.Layout>(this._layout));
                __builder.AddComponentParameter(6, "LayoutChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Plotly.Blazor.Layout>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Plotly.Blazor.Layout>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _layout = __value, _layout))));
                __builder.AddComponentParameter(7, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.IList<global::Plotly.Blazor.ITrace>>(this._data));
                __builder.AddComponentParameter(8, "DataChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::System.Collections.Generic.IList<global::Plotly.Blazor.ITrace>>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Collections.Generic.IList<global::Plotly.Blazor.ITrace>>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => {
                    _data = __value;
                    return;
                }, _data))));

                // The capture stores the PlotlyChart instance in _chart after each render.
                __builder.AddComponentReferenceCapture(9, __value => this._chart = (global::Plotly.Blazor.PlotlyChart)__value);
                __builder.CloseComponent();
            }
        }
        /// <summary>
        /// called for initial render
        /// </summary>
        protected override void OnInitialized()
        {
            // Logs entry and whether DataResult has arrived, as the other overrides do.
            Console.WriteLine("OnInitialized - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

            // Responsive makes Plotly resize the plot with its container.
            _config = new Config
            {
                Responsive = true,
            };

            // The title comes only from DataResult, and colors always come from the dark palette.
            // A missing cascading Theme throws at the ! dereference.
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
                    Color = Theme.PaletteDark.TextPrimary.ToString(),
                },

                YAxis = new List<YAxis>
                {
                    new()
                    {
                        // The list entries map in order to y and y2, so these fixed titles label
                        // the top and bottom rows instead of either result's own y axis title.
                        Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                        {
                            Text = "dataset1",
                        },
                    },
                    new()
                    {
                        Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                        {
                            Text = "dataset2",
                        },
                    },
                },
                Grid = new Plotly.Blazor.LayoutLib.Grid
                {
                    Rows = 2,
                    Columns = 1,
                    Pattern = PatternEnum.Coupled
                },
            };

            // Both results are converted the same way, so only the axis fields set below separate
            // them.
            var data1 = DataResult!.GetLineGraph();
            var data2 = DataResult2!.GetLineGraph();

            // set second graph to use y2 axis
            foreach (var trace in data2)
            {
                // Only Scatter traces are retargeted; any other trace type stays on y and overlays
                // the first result in the top row.
                if (trace is Scatter scatter){
                    // Setting x explicitly keeps the second result on the same time axis as the
                    // first, which the coupled pattern shares down the single column.
                    scatter.XAxis = "x";
                    // Under the coupled grid, y2 belongs to the second row, so these traces draw
                    // below the first result's.
                    scatter.YAxis = "y2";
                }
            }

            // Traces of the first result come first in _data, followed by those of the second.
            _data = data1.Concat(data2).ToList();
            base.OnInitialized();
            Console.WriteLine("OnInitialized - end  ");
        }

        /// <summary>
        /// Async initialization
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // Only logs around the base call; no asynchronous work happens here.
            Console.WriteLine("OnInitializedAsync - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
            await base.OnInitializedAsync();
            Console.WriteLine("OnInitializedAsync - end ");
        }


        /// <summary>
        /// called for each parameter change
        /// </summary>
        protected override void OnParametersSet()
        {
            // Called on every parameter change but only logs, so _layout and _data keep the values
            // built at initialization.
            Console.WriteLine("On ParamSet - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));
            base.OnParametersSet();
            Console.WriteLine("onParamSet End  ");
        }

        /// <summary>
        /// async parameter change.
        /// </summary>
        /// <returns></returns>
        protected override async Task OnParametersSetAsync()
        {
            // Logs and awaits the base; it does not touch chart state.
            Console.WriteLine("OnParamSetAsync - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

            await base.OnParametersSetAsync();
            Console.WriteLine("OnParamSetAsync - end  ");
        }

        /// <summary>
        /// Called for every render
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // firstRender is true only on the first render, and later renders log false.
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
