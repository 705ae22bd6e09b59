/*
 * Draws Plotly bar charts by rebuilding the Plotly config and layout from the parameters on
 * initialization and again on every parameter update, so title, axis, colour and download-name
 * changes from the parent take effect. SetConfig builds both objects. It also gives a hover
 * template to each bar trace in Data that has none, which changes the caller's trace objects.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib;
using BraroLio.Portal.Controls.ViewModels;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioBarChart : AlsalioControlComponentBase
    {
        /// <summary>
        /// Both fields are replaced whole by SetConfig on each call, not edited in place.
        /// </summary>
        private Config _config;
        private Layout _layout = null!;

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
        public BarModeEnum BarMode { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public string YTitle { get; set; } = string.Empty;

        [Parameter]
        public string XTitle { get; set; } = string.Empty;

        [Parameter]
        public string YTitle2 { get; set; } = string.Empty;

        [Parameter]
        public string ChartContainerStyle { get; set; } = null!;

        [Parameter]
        public List<ITrace>? Data { get; set; }

        [Parameter]
        public string DownloadImageFileName { get; set; } = string.Empty;

        [Parameter]
        public List<object> ColorWay { get; set; } = null!;

        [Parameter]
        public string ToolTip { get; set; } = null!;

        /// <summary>
        /// Applied only to Bar traces whose own template is null or empty; Plotly fills %{label}
        /// and %{value} for each point.
        /// </summary>
        [Parameter]
        public string HoverTemplate { get; set; } = "%{label}, $%{value}";

        protected override void OnInitialized()
        {
            SetConfig();
        }

        protected override async Task OnParametersSetAsync()
        {
            SetConfig();
            await base.OnParametersSetAsync();
        }

        private void SetConfig()
        {
            // Each axis is added only when its title is non-empty, so the list order depends on
            // which titles are set; with YTitle and YTitle2 both set, yaxes holds two entries.
            var yaxes = new List<YAxis>();
            var xaxes = new List<XAxis>();

            // Check if YTitle is not empty or null
            if (!string.IsNullOrEmpty(YTitle))
            {
                yaxes.Add(new YAxis()
                {
                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title()
                    { Text = this.YTitle }
                });
            }

            // Check if XTitle is not empty or null
            if (!string.IsNullOrEmpty(XTitle))
            {
                xaxes.Add(new XAxis()
                {
                    Title = new Plotly.Blazor.LayoutLib.XAxisLib.Title
                    {
                        Text = this.XTitle
                    }
                });
            }

            if (!string.IsNullOrEmpty(YTitle2))
            {
                // The second y axis is drawn on the right and overlays the primary axis "y", so
                // series can share the x axis with separate scales.
                yaxes.Add(new YAxis()
                {
                    Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title
                    { Text = this.YTitle2 },
                    Overlaying = "y",
                    Side = Plotly.Blazor.LayoutLib.YAxisLib.SideEnum.Right
                });
            }

            _config = new Config
            {
                DisplayModeBar = DisplayModeBarEnum.True,
                Responsive = true,
                ToImageButtonOptions = new
                {
                    format = "png",
                    filename = DownloadImageFileName
                }
            };

            _layout = new Layout
            {
                BarMode = BarMode,
                Title = new Plotly.Blazor.LayoutLib.Title { Text = Title, X = new decimal(0.05) },
                YAxis = yaxes,
                XAxis = xaxes,
                Colorway = this.ColorWay ?? ControlChartViewModel.Colorway,
                Legend = new List<Legend>()
                {
                    new Legend()
                    {
                       // A negative y puts the horizontal legend below the plot area.
                       Y = new decimal(-.35),
                       Orientation = Plotly.Blazor.LayoutLib.LegendLib.OrientationEnum.H
                    }
                }
            };

            if (Data != null)
            {
                // Enumerate over the collection
                foreach (var item in Data)
                {
                    // Only Bar traces are touched; other trace types keep their own hover
                    // settings.
                    if (item is Plotly.Blazor.Traces.Bar tt)
                    {
                        if (string.IsNullOrEmpty(tt.HoverTemplate))
                            tt.HoverTemplate = HoverTemplate;
                    }
                }
            }
        }
    }
}
