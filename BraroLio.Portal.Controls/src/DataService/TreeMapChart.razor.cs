/*
 * Draws a Plotly tree map from a DataResult, rendered only in the browser through WebAssembly with
 * prerendering turned off. OnInitialized builds the chart config, a layout coloured from the
 * cascading theme's dark palette, and the traces from GetTreeChart. BuildRenderTree then hands
 * these to PlotlyChart with two-way binding, so changes made on the chart side flow back into the
 * fields. The other lifecycle overrides only write progress, and whether DataResult is null, to
 * the console around their base calls.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.YAxisLib;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService
{
    /// <summary>
    /// Set at class level so every use of this component runs interactively in WebAssembly and is
    /// not rendered on the server before the client takes over.
    /// </summary>
    [TreeMapChart.InteractiveWebAssemblyNoPrerenderAttribute]
    public class TreeMapChart : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // This is a three-way check. A null DataResult gives null, !null stays null and null
            // == true is false, so nothing renders. Error false gives !false == true, so the chart
            // renders. Error true renders nothing.
            if (!DataResult?.Error == true)
            {
                __builder.OpenComponent<PlotlyChart>(0);
                __builder.AddComponentParameter(1, "style", "height:calc(100vh - 200px); min-height: 350px");
                __builder.AddComponentParameter(2, "Id", ChartId);
                __builder.AddComponentParameter(3, "Config", _config);
                // Each Changed callback writes the chart's new value back into its field and
                // triggers a rerender, which is the same binding that @bind-Config would produce
                // in markup.
                __builder.AddComponentParameter(4, "ConfigChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred<Config>(this, __value => this._config = __value, this._config));
                __builder.AddComponentParameter(5, "Layout", _layout);
                __builder.AddComponentParameter(6, "LayoutChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred<Layout>(this, __value => this._layout = __value, this._layout));
                __builder.AddComponentParameter(7, "Data", _data);
                __builder.AddComponentParameter(8, "DataChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred<IList<ITrace>>(this, __value => this._data = __value, this._data));
                // Stores the rendered PlotlyChart instance in _chart once the child component
                // exists.
                __builder.AddComponentReferenceCapture(9, __value => this._chart = (PlotlyChart)__value);
                __builder.CloseComponent();
            }
        }

        [Parameter] public string ChartId { get; set; } = string.Empty;
        [Parameter] public DataResult DataResult { get; set; }
        private Config _config = new();
        private Layout _layout = new();
        private IList<ITrace> _data = new List<ITrace>();

        /// <summary>
        /// Supplied by an ancestor cascading value. OnInitialized reads its dark palette, so
        /// rendering this chart without a theme in scope fails there.
        /// </summary>
        [CascadingParameter]
        private MudTheme Theme { get; set; }

        PlotlyChart _chart;

        protected override void OnInitialized()
        {
            Console.WriteLine("OnInitialized - start ");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

            _config = new Config()
            {
                Responsive = true,
            };

            // Paper and plot backgrounds both use the dark palette's Surface colour, and text uses
            // TextPrimary. DataResult and Theme are read directly here, so both must be non-null
            // by this point.
            _layout = new Layout
            {

                Title = new Plotly.Blazor.LayoutLib.Title() { Text = DataResult.Title ?? string.Empty },
                PaperBgColor = Theme.PaletteDark.Surface.ToString(),
                PlotBgColor = Theme.PaletteDark.Surface.ToString(),
                Font = new Plotly.Blazor.LayoutLib.Font() { Color = Theme.PaletteDark.TextPrimary.ToString() },
                YAxis = new List<YAxis>()
                {
                    new YAxis()
                    {
                        Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title()
                        {
                            Text = DataResult.YAxisTitle,
                        }
                    }
                }
            };

            // The traces are built only once, here. Later parameter updates pass through
            // OnParametersSet, which does not rebuild _layout or _data, so a new DataResult leaves
            // the plotted traces as they were.
            _data = DataResult.GetTreeChart();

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

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            Console.WriteLine($"OnAfterRenderAsync - start {firstRender}");
            Console.WriteLine("DataResult is " + (DataResult == null ? "NULL" : " not null "));

            await base.OnAfterRenderAsync(firstRender);

            Console.WriteLine("OnAfterRenderAsync - end ");
        }

        /// <summary>
        /// Nested so the render mode can be attached by attribute; the false argument turns
        /// prerendering off.
        /// </summary>
        private sealed class InteractiveWebAssemblyNoPrerenderAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(false);
        }
    }
}
