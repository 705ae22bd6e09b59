/*
 * Draws a dense MudBlazor toolbar of tooltip-wrapped icon buttons that drives a Plotly chart from
 * outside it. Each chart button calls the JS function triggerElement with ChartId and a selector
 * that matches a modebar anchor by its data-title, so these buttons depend on that chart's modebar
 * existing in the DOM under that id. A spacer separates the axis and zoom buttons from the image
 * download and the optional data download. The data download is shown only when it is enabled and
 * a callback is supplied.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Plotly.Blazor;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioChartToolbar2 : ComponentBase
    {
        private const string ResetAxesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>";
        private const string PanCursorIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.54 5.54L13.77 7.3 12 5.54 10.23 7.3 8.46 5.54 12 2zm2.92 10l-1.76-1.77L18.46 12l-1.76-1.77 1.76-1.77L22 12zm-10 2.92l1.77-1.76L12 18.46l1.77-1.76 1.77 1.76L12 22zm-2.92-10l1.76 1.77L5.54 12l1.76 1.77-1.76 1.77L2 12z\"/><circle cx=\"12\" cy=\"12\" r=\"3\"/>";
        private const string ZoomCursorIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/><path d=\"M12 10h-2v2H9v-2H7V9h2V7h1v2h2v1z\"/>";
        private const string ZoomInIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 7h-2v4H7v2h4v4h2v-4h4v-2h-4V7zm-1-5C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string ZoomOutIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 11v2h10v-2H7zm5-9C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string AutoScaleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14H5v5h5v-2H7v-3zm-2-4h2V7h3V5H5v5zm12 7h-3v2h5v-5h-2v3zM14 5v2h3v3h2V5h-5z\"/>";
        private const string DownloadImageIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.12 4l1.83 2H20v12H4V6h4.05l1.83-2h4.24M15 2H9L7.17 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2h-3.17L15 2zm-3 7c1.65 0 3 1.35 3 3s-1.35 3-3 3-3-1.35-3-3 1.35-3 3-3m0-2c-2.76 0-5 2.24-5 5s2.24 5 5 5 5-2.24 5-5-2.24-5-5-5z\"/>";
        private const string DownloadDataIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";
        /// <summary>
        /// This is emitted after the toolbar as raw markup. A style element applies to the whole
        /// page, so the flex rule reaches every .mud-picker-inline element, not only ones in this
        /// toolbar.
        /// </summary>
        private const string ToolbarStyle = "<style>\r\n    .mud-picker-inline{\r\n        flex: 1 1 !important;\r\n    }\r\n</style>";

        [Parameter]
        public bool EnableDataDownload { get; set; } = true;

        [Parameter]
        public PlotlyChart ChartRef { get; set; }

        [Parameter]
        public string ChartId { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Parameter]
        public Func<Task>? OnDataDownLoad { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudToolBar>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "Style", "padding:0; background-color: #FAFAFA");
            // The child fragment builds its own frame range, so its sequence numbers start again
            // at 0 without clashing with the ones here.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildToolbarContent);
            builder.CloseComponent();
            builder.AddMarkupContent(4, ToolbarStyle);
        }

        private void BuildToolbarContent(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ToolButton("Reset axes", ResetAxesIcon, EventCallback.Factory.Create<MouseEventArgs>(this, ResetAxes)));
            builder.AddContent(1, ToolButton("Pan cursor", PanCursorIcon, EventCallback.Factory.Create<MouseEventArgs>(this, PanCursor)));
            builder.AddContent(2, ToolButton("Zoom cursor", ZoomCursorIcon, EventCallback.Factory.Create<MouseEventArgs>(this, ZoomCursor)));
            builder.AddContent(3, ToolButton("Zoom in", ZoomInIcon, EventCallback.Factory.Create<MouseEventArgs>(this, ZoomIn)));
            // Only these two buttons pass Color.Inherit; the others leave the MudIconButton's
            // default colour in place.
            builder.AddContent(4, ToolButton("Zoom out", ZoomOutIcon, EventCallback.Factory.Create<MouseEventArgs>(this, ZoomOut), MudBlazor.Color.Inherit));
            builder.AddContent(5, ToolButton("Auto scale", AutoScaleIcon, EventCallback.Factory.Create<MouseEventArgs>(this, AutoScale), MudBlazor.Color.Inherit));

            // The spacer takes up the free width, which pushes the download buttons to the
            // toolbar's far end.
            builder.OpenComponent<MudBlazor.MudSpacer>(6);
            builder.CloseComponent();

            builder.AddContent(7, ToolButton("Download Image", DownloadImageIcon, EventCallback.Factory.Create<MouseEventArgs>(this, DownloadImage)));

            // Both checks are needed because the lambda below calls OnDataDownLoad directly.
            // AlsalioChart2 always passes a handler, so there only EnableDataDownload decides.
            if (EnableDataDownload && OnDataDownLoad != null)
            {
                builder.AddContent(8, ToolButton("Download Data", DownloadDataIcon, EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDataDownLoad.Invoke())));
            }
        }

        /// <summary>
        /// Each call returns its own closure over text, icon, callback and colour, and the button
        /// sits in the tooltip's ChildContent so hovering it shows the text. Color is set only when
        /// given; otherwise sequence 2 is simply absent, which Blazor accepts because the numbers
        /// still rise in order.
        /// </summary>
        private static RenderFragment ToolButton(string text, string icon, EventCallback<MouseEventArgs> onClick, MudBlazor.Color? color = null) => builder =>
        {
            builder.OpenComponent<MudBlazor.MudTooltip>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudBlazor.MudIconButton>(0);
                content.AddAttribute(1, "Icon", icon);
                if (color.HasValue)
                {
                    content.AddAttribute(2, "Color", color.Value);
                }
                content.AddAttribute(3, "OnClick", onClick);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        };

        private void ZoomIn()
        {
            Console.WriteLine("ZoomIn");
            // The returned task is dropped, so the handler completes without waiting for the JS
            // call. The selector matches the modebar anchor by its data-title label, so the text
            // must match that label exactly.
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
            // Pan and Zoom switch Plotly's drag mode rather than changing the axes once, so the
            // choice holds for later drags on the chart.
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Pan']");
            Console.WriteLine("PanCursor");
        }

        private void ZoomCursor()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom']");
            Console.WriteLine("ZoomCursor");
        }

        private void DownloadImage()
        {
            // With AlsalioChart2's default Config, Plotly applies the png format and file name
            // from ToImageButtonOptions to this modebar button.
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Download plot as a png']");
        }
    }
}
