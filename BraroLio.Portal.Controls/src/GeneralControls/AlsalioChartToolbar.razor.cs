/*
 * Code-behind for a chart toolbar that works a Plotly chart through its built-in modebar rather
 * than through a chart API. Each button handler passes ChartId and a CSS selector to the
 * JavaScript function triggerElement. The selector names the Plotly modebar link by its data-title
 * attribute. The returned tasks are discarded, so none of the handlers wait for the JavaScript to
 * finish.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plotly.Blazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioChartToolbar
    {
        [Parameter] public PlotlyChart ChartRef { get; set; }
        [Parameter] public string ChartId { get; set; }
        [Parameter] public Func<Task> OnDataDownLoad { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Parameter] public bool EnableDataDownload { get; set; } = true;
        [Parameter] public AlsalioChartType? ChartType { get; set; }
        [Parameter] public string Style { get; set; }

        private void ZoomIn()
        {
            Console.WriteLine("ZoomIn");
            // The attribute selector matches only when the data-title text is exactly the same as
            // the title Plotly puts on that button.
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom in']");
        }
        private void ZoomOut()
        {
            Console.WriteLine("ZoomOut");
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom out']");
        }
        private void AutoScale()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Autoscale']");
            Console.WriteLine("AutoScale");
        }
        private void ResetAxes()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Reset axes']");
            Console.WriteLine("ResetAxes");
        }

        private void PanCursor()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Pan']");
            Console.WriteLine("ResetAxes");
        }
        
        private void ZoomCursor()
        {
            // Because attribute matching is exact, 'Zoom' picks the drag-zoom button and not 'Zoom
            // in' or 'Zoom out'.
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom']");
            Console.WriteLine("ResetAxes");
        }

        private void DownloadImage()
        {
            // Image export goes through Plotly's own download button in the same way.
            JsRuntime. InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Download plot as a png']");
        }
    }
}
