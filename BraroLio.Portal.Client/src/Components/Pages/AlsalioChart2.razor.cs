/*
 * Renders a Plotly chart inside a MudPaper with a custom toolbar above it, and both are addressed
 * by the same ChartId. The toolbar receives the chart id, the captured PlotlyChart reference and a
 * callback that forwards Item to OnDataDownLoad. After the first render, a JS call hides Plotly's
 * own modebar and another render is requested. Later renders push the current Config, Layout and
 * Data into the chart through React, and changes the chart reports flow back into those parameters
 * through the *Changed callbacks.
 */
using Plotly.Blazor.Traces;
using Plotly.Blazor;
using BraroLio.Portal.Client.ViewModel.Chart;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Plotly.Blazor.LayoutLib.YAxisLib;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioChart2 : MenuPageComponentBase
    {
        private PlotlyChart? _chart;

        [Inject]
        protected IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public string ChartId { get; set; } = Guid.NewGuid().ToString("N");

        [Parameter]
        public string MinHeight { get; set; } = "600px";

        [Parameter]
        public Config Config { get; set; } = new()
        {
            DisplayModeBar = Plotly.Blazor.ConfigLib.DisplayModeBarEnum.True,
            Responsive = true,
            ToImageButtonOptions = new
            {
                Format = "png",
                Filename = "meter-data"
            }
        };

        [Parameter]
        public Layout Layout { get; set; } = new()
        {
            BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Stack,
            Title = new()
            {
                Text = "4001069644",
                X = 0.05M
            },
            YAxis = new List<Plotly.Blazor.LayoutLib.YAxis?>()
            {
                new()
                {
                    Title = new()
                    {
                        Text = "Usage (kWh)",
                    }
                }
            }
        };

        [Parameter]
        public IList<ITrace> Data { get; set; }

        [Parameter]
        public Func<ChartViewModel, Task>? OnDataDownLoad { get; set; }

        [Parameter]
        public ChartViewModel? Item { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 25);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildPaperContent);
            builder.CloseComponent();
        }

        private void BuildPaperContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioChartToolbar2>(0);
            builder.AddAttribute(1, "ChartId", ChartId);
            // _chart is assigned by the reference capture below only after the chart has rendered,
            // so the first pass hands the toolbar null. The StateHasChanged after the first render
            // re-renders with the captured reference.
            builder.AddAttribute(2, "ChartRef", _chart);
            builder.AddAttribute(3, "OnDataDownLoad", (Func<Task>)OnDataDownloadClick);
            builder.CloseComponent();

            builder.OpenComponent<PlotlyChart>(4);
            builder.AddAttribute(5, "Id", ChartId);
            // MinHeight is concatenated as is, so it needs a CSS unit; the default gives
            // "min-height:600px".
            builder.AddAttribute(6, "style", "min-height:" + MinHeight);
            builder.AddAttribute(7, "Config", Config);
            // Each *Changed callback writes the chart's new value back into the matching
            // parameter, so the next render passes that value instead of the old one.
            builder.AddAttribute(8, "ConfigChanged", EventCallback.Factory.Create<Config>(this, value => Config = value));
            builder.AddAttribute(9, "Layout", Layout);
            builder.AddAttribute(10, "LayoutChanged", EventCallback.Factory.Create<Layout>(this, value => Layout = value));
            builder.AddAttribute(11, "Data", Data);
            builder.AddAttribute(12, "DataChanged", EventCallback.Factory.Create<IList<ITrace>>(this, value => Data = value));
            builder.AddComponentReferenceCapture(13, value => _chart = (PlotlyChart)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// The modebar is hidden only once, after the first render, because the chart element with
        /// ChartId exists in the DOM only from that point. Each later render pushes the values the
        /// chart has just been handed into the existing Plotly instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && JsRuntime != null)
            {
                await JsRuntime.InvokeVoidAsync("elementAddClass", ChartId, ".modebar-container", "{ 'display': 'none' }");
                // In the render this requests, firstRender is false, so the else branch runs React
                // against the now captured _chart.
                StateHasChanged();
            }
            else if (_chart != null)
                await _chart.React();
        }

        protected override void OnParametersSet()
        {
            // Asks for a render whenever the parent supplies parameters, so new Data or Layout
            // reaches the chart through the React call in OnAfterRenderAsync.
            StateHasChanged();
            base.OnParametersSet();
        }

        /// <summary>
        /// Item is passed as is, null included; with no handler, a completed task is returned so
        /// the toolbar's click still gets a finished task.
        /// </summary>
        Task OnDataDownloadClick() => OnDataDownLoad?.Invoke(Item) ?? Task.CompletedTask;
    }
}
