/*
 * Shows a Plotly chart inside a MudBlazor dialog, with an optional toolbar above it and an
 * animated loader in place of the chart until data arrives. The render tree nests the dialog
 * content, a flat outer paper and an elevated inner paper, and inside that picks either the loader
 * or the chart from the _loading flag. OnParametersSet sets that flag from Data each time the
 * parent passes parameters, then asks an already rendered chart to redraw. The chart instance is
 * captured into _chart while rendering and handed to the toolbar on later renders, and the chart's
 * change callbacks write back into Config, Layout and Data.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioChartDialog : ComponentBase
    {
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Data for the plotly charts
        /// </summary>
        [Parameter] public IList<ITrace> Data { get; set; }

        /// <summary>
        /// Type of the chart
        /// </summary>
        [Parameter] public AlsalioChartType? ChartType { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so Blazor can diff the tree across renders,
            // including when the loader branch replaces the chart branch.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<MudPaper>(2);
                dialogContent.AddComponentParameter(3, "Style", "margin:0 0 16px 0");
                dialogContent.AddComponentParameter(4, "Elevation", 0);
                dialogContent.AddAttribute(5, "ChildContent", (RenderFragment)(outerPaper =>
                {
                    outerPaper.OpenComponent<MudPaper>(6);
                    outerPaper.AddComponentParameter(7, "Elevation", 25);
                    outerPaper.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                    {
                        // When ShowToolBar is false, EnableDataDownload has no effect because it
                        // is only passed to the toolbar.
                        if (ShowToolBar)
                        {
                            content.OpenComponent<AlsalioChartToolbar>(9);
                            content.AddComponentParameter(10, "EnableDataDownload", EnableDataDownload);
                            content.AddComponentParameter(11, "ChartType", ChartType);
                            content.AddComponentParameter(12, "ChartId", ChartId);
                            // The toolbar gets whatever _chart holds while this tree is built, so
                            // on the first render that shows the chart it gets null and only
                            // receives the captured instance on a later render.
                            content.AddComponentParameter(13, "ChartRef", _chart);
                            content.CloseComponent();
                        }

                        if (_loading)
                        {
                            content.OpenComponent<MudPaper>(14);
                            content.AddComponentParameter(15, "Elevation", 0);
                            // The same MinHeight sizes the loader and the chart, so the dialog
                            // keeps its height when the loader is swapped for the chart.
                            content.AddComponentParameter(16, "Height", MinHeight);
                            content.AddAttribute(17, "ChildContent", (RenderFragment)(loaderPaper =>
                            {
                                loaderPaper.OpenComponent<AlsalioChartLoader>(18);
                                loaderPaper.AddComponentParameter(19, "Style", "width: 70%; height: 70%");
                                loaderPaper.CloseComponent();
                            }));
                            content.CloseComponent();
                            // Returning here skips the chart entirely, so no PlotlyChart exists
                            // while loading and _chart keeps its previous value.
                            return;
                        }

                        content.OpenComponent<PlotlyChart>(20);
                        content.AddComponentParameter(21, "Id", ChartId);
                        content.AddAttribute(22, "style", "min-height:" + MinHeight);
                        content.AddComponentParameter(23, "Config", Config);
                        // Values the chart reports back are stored in this component's own
                        // properties, so the next render passes them back to the chart.
                        content.AddComponentParameter(24, "ConfigChanged",
                            EventCallback.Factory.Create<Config>(this, value => Config = value));
                        content.AddComponentParameter(25, "Layout", Layout);
                        content.AddComponentParameter(26, "LayoutChanged",
                            EventCallback.Factory.Create<Layout>(this, value => Layout = value));
                        content.AddComponentParameter(27, "Data", Data);
                        content.AddComponentParameter(28, "DataChanged",
                            EventCallback.Factory.Create<IList<ITrace>>(this, value => Data = value));
                        // The capture runs after the chart is rendered and is what makes _chart
                        // non-null for OnParametersSet and the toolbar.
                        content.AddComponentReferenceCapture(29, reference => _chart = (PlotlyChart)reference);
                        content.CloseComponent();
                    }));
                    outerPaper.CloseComponent();
                }));
                dialogContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // A null Data keeps the loader showing; for a supplied list, the Equals check against
            // a fresh empty list decides.
            if (!Equals(Data, new List<ITrace>()) && Data != null)
            {
                _loading = false;
            }
            else
            {
                _loading = true;
            }

            // The null check covers the first parameter pass, before any chart has been rendered
            // and captured.
            _chart?.React();
            StateHasChanged();
        }

        /// <summary>
        /// Id of the chart
        /// </summary>
        [Parameter] public string ChartId { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Minimum height of the chart to be displayed
        /// </summary>
        [Parameter]
        public string MinHeight { get; set; } = "70vh";
        
        /// <summary>
        /// Toggle to show or hide the toolbar. Downloading the image of the chart and data are allowed if the Toolbar is shown
        /// </summary>
        [Parameter] public bool ShowToolBar { get; set; } = true;
        
        /// <summary>
        /// Enable or disable data downloading. By default data downloading is enabled if the Toolbar is shown
        /// </summary>
        [Parameter] public bool EnableDataDownload { get; set; } = true;

        /// <summary>
        /// Plotly styling setting for the chart
        /// </summary>
        [Parameter]
        public Config Config { get; set; } = new()
        {
            DisplayModeBar = Plotly.Blazor.ConfigLib.DisplayModeBarEnum.False,
            Responsive = true,
            ToImageButtonOptions = new { Format = "png", Filename = "meter-data" }
        };

 
        /// <summary>
        /// Plotly layout settings for the chart
        /// </summary>
        [Parameter]
        public Layout Layout { get; set; } = new()
        {
            BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Group,
            Title = new()
            {
                Text = "0000000000",
                X = 0.05M
            },
            YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>()
            {
                new()
                {
                    // Only one y-axis is configured, and its title labels the values as usage in
                    // kWh.
                    Title = new()
                    {
                        Text = "Usage (kWh)",
                    }
                }
            }
        };
        /// <summary>
        /// Starts true so the loader shows until OnParametersSet finds usable data.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Set only by the reference capture on the PlotlyChart, and null until the chart branch
        /// has rendered once.
        /// </summary>
        private PlotlyChart _chart;
    }
}
