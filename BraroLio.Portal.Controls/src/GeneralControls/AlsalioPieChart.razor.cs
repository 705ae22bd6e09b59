/*
 * Builds the Plotly settings for a pie chart. SetConfig runs at initialisation and again on each
 * parameter update; each run replaces _config and _layout and stamps a hover template onto every
 * Pie trace in Data. The render side passes these objects to AlsalioChart.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.LegendLib;
using Title = Plotly.Blazor.LayoutLib.Title;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Controls.ViewModels;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioPieChart : AlsalioControlComponentBase
{
    [Parameter] public bool ShowToolBar { get; set; } = true;

    [Parameter] public string? ToolTip { get; set; }

    [Parameter] public bool EnableDataDownload { get; set; } = true;
    [Parameter] public string MinHeight { get; set; } = "400px";

    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string DownloadImageFileName { get; set; } = string.Empty;

    [Parameter] public List<ITrace> Data { get; set; } = new();

    [Parameter] public List<object>? ColorWay { get; set; }
    [CascadingParameter] public List<object>? ColorWay1 { get; set; }

    private Config? _config;
    private Layout? _layout;

    protected override void OnInitialized()
    {
        SetConfig();
    }

    protected override Task OnParametersSetAsync()
    {
        SetConfig();
        return base.OnParametersSetAsync();
    }

    private void SetConfig()
    {
        var bottomMargin = 50;
        var leftMargin = 40;
        // Image export uses PNG, with DownloadImageFileName as the file name.
        _config = new Config
        {
            DisplayModeBar = DisplayModeBarEnum.False,
            Responsive = true,
            ToImageButtonOptions = new
                { format = "png", filename = DownloadImageFileName }
        };

        _layout = new Layout
        {
            Title = new Title
            {
                Text = Title,
                X = .05M
            },
            Colorway = ColorWay ?? ControlChartViewModel.Colorway,
            Margin = new Margin
            {
                B = bottomMargin,
                L = leftMargin
            },
            Legend = new List<Legend>
            {
                new()
                {
                    // The legend is vertical and sits just past the plot's right edge, at X 1.02
                    // in paper fractions. Its top is at 0.2 of the plot height, so it hangs toward
                    // the bottom.
                    Orientation = OrientationEnum.V,
                    X = 1.02M,
                    XAnchor = XAnchorEnum.Auto,
                    Y = .2M,
                    YAnchor = YAnchorEnum.Top
                }
            }
        };
        // Data defaults to an empty list, but a caller can still bind null, hence the check.
        if (Data is not null)
        {
            foreach (var trace in Data)
            {
                // This changes the caller's trace objects in place and leaves non-Pie traces as
                // they are. A slice hover shows its label, its percent and its value prefixed with
                // $, for example $1250, on separate lines. <extra></extra> removes Plotly's
                // secondary hover box.
                if (trace is Pie pie) pie.HoverTemplate = "%{label}<br>%{percent}<br>$%{value}<extra></extra>";
            }

        }
    }
}
