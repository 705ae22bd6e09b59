/*
 * Renders a price-history candlestick chart with Plotly from the open, high, low and close series
 * of a CandleGraphModel. Each parameter update rebuilds the layout and config first and then the
 * single candlestick trace, so the title and the download file name match the model and parameters
 * of that update. The layout, config and trace list live in private fields that the markup reads.
 * A null model gives a generic title and a null trace list.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plotly.Blazor.ConfigLib;
using Margin = Plotly.Blazor.LayoutLib.Margin;
using Plotly.Blazor.LayoutLib;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioCandleChart : ComponentBase
    {
        /// <summary>
        /// Plotly options rebuilt by SetConfig on init and on every parameter set: responsive
        /// sizing, a visible mode bar, and PNG export named after DownloadImageFileName.
        /// </summary>
        private Config _config;
        /// <summary>
        /// Rebuilt by SetConfig each time; its title depends on CandleGraphModel, so it has to be
        /// rebuilt whenever that parameter changes.
        /// </summary>
        private Layout _layout;
        [Parameter]
        public bool ShowToolBar { get; set; } = true;
        [Parameter]
        public bool EnableDataDownload { get; set; } = true;
        [Parameter]
        public string MinHeight { get; set; } = "400px";
        [Parameter]
        public int Elevation { get; set; } = 25;
        [Parameter]
        public bool EnableExpand { get; set; } = true;
        [Parameter]
        public bool Loading { get; set; } = true;
        [Parameter]
        public string Title { get; set; } = string.Empty;
        [Parameter]
        public string YTitle { get; set; } = string.Empty;
        [Parameter]
        public string XTitle { get; set; } = string.Empty;
        [Parameter]
        public string YTitle2 { get; set; } = string.Empty;
        /// <summary>
        /// Used as the file name of the PNG that the mode bar's image export produces; it is read
        /// each time SetConfig runs.
        /// </summary>
        [Parameter]
        public string DownloadImageFileName { get; set; } = string.Empty;
        [Parameter]
        public BarModeEnum BarMode { get; set; }
        [Parameter]
        public string ChartContainerStyle { get; set; }
        [Parameter]
        public string HoverTemplate { get; set; } = "%{label}, $%{value}";
        [Parameter]
        public List<object> ColorWay { get; set; }
        [Parameter]
        public string ToolTip { get; set; }
        /// <summary>
        /// Source of the OHLC series and the product name; null gives the generic title and no
        /// trace.
        /// </summary>
        [Parameter]
        public CandleGraphModel CandleGraphModel { get; set; }
        /// <summary>
        /// Trace list handed to the chart: either one candlestick trace or null when there is no
        /// model.
        /// </summary>
        private List<Plotly.Blazor.ITrace> _data;

        /// <summary>
        /// Builds the layout and config so they exist before the first render; OnParametersSetAsync
        /// runs right after and rebuilds them together with the data.
        /// </summary>
        protected override void OnInitialized()
        {
            SetConfig();
            StateHasChanged();
        }

        /// <summary>
        /// Runs on first load and after every parameter change. SetConfig comes before SetData, so
        /// the layout title and the trace are built from the same CandleGraphModel instance.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            SetConfig();
            SetData();

            StateHasChanged();
            return base.OnParametersSetAsync();
        }

        private void SetData()
        {

            // With no model the trace list is set to null rather than kept, so the previous
            // product's trace is dropped.
            if (CandleGraphModel != null)
            {
                _data = new List<Plotly.Blazor.ITrace>()
                {
                    new Candlestick{
                        // Each series is copied to an array, and a missing list gives a null array
                        // for that property instead of an exception. Open, High, Low and Close are
                        // matched to X by position.
                        X = CandleGraphModel?.CandleStickX?.ToArray(),
                        Open = CandleGraphModel?.Open?.ToArray(), 
                        High = CandleGraphModel?.High?.ToArray(),
                        Low = CandleGraphModel?.Low?.ToArray(), 
                        Close = CandleGraphModel?.Close?.ToArray(),
                        Opacity = 0.5m,
                        Increasing = new Plotly.Blazor.Traces.CandlestickLib.Increasing()
                        {
                            Line = new Plotly.Blazor.Traces.CandlestickLib.IncreasingLib.Line()
                            {
                                Color = "rgba(10, 195, 106, 0.4)",
                            },
                            FillColor = "rgba(10, 195, 106, 0.4)"
                        },
                        Decreasing = new Plotly.Blazor.Traces.CandlestickLib.Decreasing()
                        {
                            Line = new Plotly.Blazor.Traces.CandlestickLib.DecreasingLib.Line()
                            {
                                Color = "rgba(239, 18, 18, 0.5)",
                            },
                            FillColor = "rgba(239, 18, 18, 0.5)",
                        },
                    }
                };
            }
            else
            {
                _data = null;
            }
            StateHasChanged();
        }

        private void SetConfig()
        {
            // Only used as the bottom margin of the layout.
            var margin = 30;
            var chartFontColor = "#000000";

            // Example: a model whose ProductName is "Gas" gives "Price History for Gas", and a
            // null model gives "Price History".
            var title = CandleGraphModel == null ? "Price History" : $"Price History for {CandleGraphModel?.ProductName}";

            _layout = new Layout()
            {
                Title = new Plotly.Blazor.LayoutLib.Title { Text = $"{title}", X = .02m, Font = new()
                {
                    Color = chartFontColor
                } },
                Margin = new Margin() { B = margin, },
                XAxis = new List<XAxis>() { new XAxis()
                    {
                        // The x-axis title gets no text here; only its font colour is set.
                        Title = new Plotly.Blazor.LayoutLib.XAxisLib.Title()
                        {
                            Font = new Plotly.Blazor.LayoutLib.XAxisLib.TitleLib.Font()
                            {
                                Color = chartFontColor,
                            }
                        },
                        TickFont = new Plotly.Blazor.LayoutLib.XAxisLib.TickFont()
                        {
                            Color = chartFontColor,
                        },

                    } },
                YAxis = new List<YAxis>() { new YAxis()
                    {
                        // Fixed y-axis label in dollars per megawatt-hour, with the same black
                        // font as the rest of the chart.
                        Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title()
                        {
                            Text = "$/MWh",
                            Font = new Plotly.Blazor.LayoutLib.YAxisLib.TitleLib.Font()
                            {
                                Color = chartFontColor,
                            }
                        },
                        TickFont = new Plotly.Blazor.LayoutLib.YAxisLib.TickFont()
                        {
                            Color = chartFontColor,
                        },
                    } }
            };

            // The anonymous object supplies the format and file name for the mode bar's
            // download-image button.
            _config = new Config()
            {
                Responsive = true,
                DisplayModeBar = DisplayModeBarEnum.True,
                ToImageButtonOptions = new { format = "png", filename = DownloadImageFileName }
            };
            StateHasChanged();
        }
}
