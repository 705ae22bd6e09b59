/*
 * Shows a Plotly chart inside a MudBlazor paper card, with an optional toolbar, an info tooltip
 * and a loading overlay, and shows an empty-graph placeholder instead when there is no data.
 * BuildRenderTree emits the card and a style block, and BuildPaperContent fills the card according
 * to _error, ShowToolBar, Tooltip and _isLoading. OnParametersSet decides whether new Data needs a
 * redraw, sets the error and loading flags, and asks the captured chart to React. The chart's
 * AfterRender callback, ChartRendered, clears the loading flag again. Two-way bindings copy
 * Config, Layout and Data changes made by the chart back into this component's properties.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.DataService
{
    public class AlsalioDataServiceChart : AlsalioControlComponentBase
    {
        /// <summary>
        /// Path markup passed as the Icon of the tooltip's icon button.
        /// </summary>
        private const string InfoIconSvg =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 7h2v2h-2zm0 4h2v6h-2zm1-9C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";

        /// <summary>
        /// The .modebar rule is not scoped, so it hides the Plotly modebar of every chart on the
        /// page while this block is rendered. The tooltip sits absolutely positioned in the
        /// top-left corner of the relatively positioned chart container.
        /// </summary>
        private const string StyleMarkup =
            "<style>\r\n" +
            "    .modebar {\r\n" +
            "        display: none !important;\r\n" +
            "    }\r\n\r\n" +
            "    .data-service-chart-tooltip-container {\r\n" +
            "        position: absolute;\r\n" +
            "        left: 3px;\r\n" +
            "        top: 3px;\r\n" +
            "        z-index: 100;\r\n" +
            "    }\r\n\r\n" +
            "    .data-service-chart-container {\r\n" +
            "        position: relative;\r\n" +
            "    }\r\n\r\n" +
            "    .data-service-loader-container {\r\n" +
            "        display: flex;\r\n" +
            "        justify-content: center;\r\n" +
            "        align-items: center;\r\n" +
            "        margin-top:-48px;\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// The default is a fresh GUID in "N" format (32 hex digits, no hyphens), so each instance
        /// gets its own DOM id unless the caller supplies one. The toolbar, the placeholder and the
        /// chart all share this id.
        /// </summary>
        [Parameter] public string ChartId { get; set; } = Guid.NewGuid().ToString("N");
        [Parameter] public Config Config { get; set; } = new Config();
        [Parameter] public IList<ITrace> Data { get; set; }
        [Parameter] public Layout Layout { get; set; } = new Layout();
        [Parameter] public string MinHeight { get; set; } = "600px";
        [Parameter] public bool ShowToolBar { get; set; } = true;
        [Parameter] public AlsalioChartType? ChartType { get; set; }
        [Parameter] public int Elevation { get; set; } = 25;
        IList<ITrace> EmptyData { get; set; } = new List<ITrace>(); // Create an empty list of traces
        [Parameter] public string Tooltip { get; set; }
        [Parameter] public string ChartContainerStyle { get; set; }
        [Parameter] public string ChartAlertMessage { get; set; }
        [Parameter] public DateRangeWithText DateRange { get; set; }
        /// <summary>
        /// Filled by the reference capture during render, so it is null until the PlotlyChart has
        /// rendered once, hence the null-conditional calls on it.
        /// </summary>
        private PlotlyChart _chart;
        /// <summary>
        /// Set when the last handled Data was null or empty, and switches the whole card to the
        /// placeholder.
        /// </summary>
        private bool _error;
        private bool _isLoading;
        /// <summary>
        /// The list instance last handled by OnParametersSet, kept so that passing the same list
        /// again skips a redraw.
        /// </summary>
        private IList<ITrace> _existingData;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            // ChartContainerStyle is concatenated without a separator, so it must begin with ";"
            // to form its own declaration. A null value appends nothing.
            builder.AddComponentParameter(1, "Style", "overflow: hidden; width: 100%" + ChartContainerStyle);
            builder.AddComponentParameter(2, "Elevation", Elevation);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildPaperContent);
            builder.CloseComponent();
            builder.AddMarkupContent(50, "\r\n\r\n");
            builder.AddMarkupContent(51, StyleMarkup);
        }

        private void BuildPaperContent(RenderTreeBuilder content)
        {
            // The placeholder replaces the toolbar, tooltip, loader and chart entirely, so no
            // PlotlyChart is in the tree while _error is set.
            if (_error)
            {
                content.OpenComponent<AlsalioEmptyGraph>(4);
                content.AddComponentParameter(5, "ChartId", ChartId);
                content.AddComponentParameter(6, "Layout", Layout);
                content.AddComponentParameter(7, "Config", Config);
                content.AddComponentParameter(8, "DateRange", DateRange);
                content.CloseComponent();
                return;
            }

            if (ShowToolBar)
            {
                content.OpenComponent<AlsalioChartToolbar>(9);
                content.AddComponentParameter(10, "Style", "background-color: white");
                content.AddComponentParameter(11, "EnableDataDownload", false);
                content.AddComponentParameter(12, "ChartType", ChartType);
                content.AddComponentParameter(13, "ChartId", ChartId);
                // On the first render _chart is still null, because the reference is only captured
                // while the chart renders below. A later render passes the real instance.
                content.AddComponentParameter(14, "ChartRef", _chart);
                content.CloseComponent();
            }

            content.OpenElement(15, "div");
            content.AddAttribute(16, "class", "data-service-chart-container");

            if (!string.IsNullOrEmpty(Tooltip))
            {
                content.OpenElement(17, "div");
                content.AddAttribute(18, "class", "data-service-chart-tooltip-container");
                content.OpenComponent<MudTooltip>(19);
                content.AddComponentParameter(20, "Text", Tooltip);
                content.AddComponentParameter(21, "Placement", Placement.Start);
                content.AddComponentParameter(22, "Arrow", true);
                content.AddComponentParameter(23, "ChildContent", (RenderFragment)(tooltipContent =>
                {
                    tooltipContent.OpenComponent<MudIconButton>(24);
                    tooltipContent.AddComponentParameter(25, "Icon", InfoIconSvg);
                    tooltipContent.AddComponentParameter(26, "Size", Size.Small);
                    tooltipContent.AddComponentParameter(27, "Color", Color.Default);
                    tooltipContent.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
            }

            // The loader is drawn above the chart, not in its place. The chart still renders, so
            // its AfterRender can fire and clear this flag.
            if (_isLoading)
            {
                content.OpenElement(28, "div");
                content.AddAttribute(29, "style", "width:100%;");
                content.OpenElement(30, "div");
                content.AddAttribute(31, "class", "d-flex justify-center align-center w-100");
                content.OpenComponent<MudPaper>(32);
                content.AddComponentParameter(33, "Elevation", 0);
                content.AddComponentParameter(34, "Height", "68vh");
                content.AddComponentParameter(35, "Class", "data-service-loader-container");
                content.AddComponentParameter(36, "ChildContent", (RenderFragment)(loaderContent =>
                {
                    loaderContent.OpenComponent<AlsalioChartLoader>(37);
                    loaderContent.AddComponentParameter(38, "Style", "width: 60%; height: 60%");
                    loaderContent.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();
                content.CloseElement();
            }

            content.OpenComponent<PlotlyChart>(39);
            content.AddComponentParameter(40, "Id", ChartId);
            content.AddComponentParameter(41, "style", "min-height:" + MinHeight);
            content.AddComponentParameter(42, "AfterRender", new Action(ChartRendered));
            content.AddComponentParameter(43, "Config", Config);
            // These callbacks write straight into the parameter properties. The next parent render
            // overwrites them with whatever the parent passes.
            content.AddComponentParameter(44, "ConfigChanged", EventCallback.Factory.Create<Config>(this, value => Config = value));
            content.AddComponentParameter(45, "Layout", Layout);
            content.AddComponentParameter(46, "LayoutChanged", EventCallback.Factory.Create<Layout>(this, value => Layout = value));
            content.AddComponentParameter(47, "Data", Data);
            content.AddComponentParameter(48, "DataChanged", EventCallback.Factory.Create<IList<ITrace>>(this, value => Data = value));
            content.AddComponentReferenceCapture(49, reference => _chart = (PlotlyChart)reference);
            content.CloseComponent();

            content.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // List equality here is by reference, so a parent re-render that passes the same list
            // instance returns early. Changes made inside that list do not trigger a redraw.
            if (Data != null && !Equals(Data, new List<ITrace>()) && Data.Equals(_existingData))
            {
                return;
            }

            // For example, Data with Count 0 clears any existing plot and sets _error, so the
            // placeholder is shown on the next render.
            if (Data == null || Equals(Data, new List<ITrace>()) || Data.Count == 0)
            {
                _chart?.Clear();
                _error = true;
            }
            else
            {
                _error = false;
            }

            // The reference is stored before the redraw so the next identical call returns early.
            // Loading stays on until ChartRendered runs.
            _existingData = Data;
            _isLoading = true;
            ReRenderChart();
            StateHasChanged();
        }

        /// <summary>
        /// Public so a parent holding a component reference can force a redraw. It does nothing
        /// before the chart has been captured.
        /// </summary>
        public void ReRenderChart()
        {
            _chart?.React();
        }

        /// <summary>
        /// Runs as the PlotlyChart's AfterRender callback, outside the normal parameter cycle, so
        /// StateHasChanged is needed to re-render without the loader.
        /// </summary>
        private void ChartRendered()
        {
            _isLoading = false;
            StateHasChanged();
        }
    }
}
