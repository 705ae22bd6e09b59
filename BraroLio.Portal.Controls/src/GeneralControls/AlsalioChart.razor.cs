/*
 * Wraps a Plotly chart with loading and error states, a data-download callback and an expand
 * dialog. On every parameter set it derives _loading and _error from Loading and Data, then asks
 * the chart that is already rendered to redraw. OpenDialog passes the same id, config, layout and
 * data to AlsalioChartDialog, so the enlarged view shows the same figure.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Controls.ViewModels;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioChart : AlsalioControlComponentBase
{
    /// <summary>
    /// Reference to the rendered chart, null until the markup has rendered it; OnParametersSet only
    /// redraws through it when it is set.
    /// </summary>
    private PlotlyChart _chart;

    /// <summary>
    /// The default is a new 32-character hex id for each component instance, so charts on one page
    /// get distinct ids unless a caller passes one in.
    /// </summary>
    [Parameter]
    public string ChartId { get; set; } = Guid.NewGuid().ToString("N");
    [Parameter]
    public string MinHeight { get; set; } = "600px";
    [Parameter]
    public bool ShowToolBar { get; set; } = true;
    [Parameter]
    public bool EnableDataDownload { get; set; } = true;
    [Parameter]
    public int Elevation { get; set; } = 25;
    [Parameter]
    public bool EnableExpand { get; set; } = true;
    [Parameter]
    public Config Config { get; set; } = new Config()
    {
        DisplayModeBar = DisplayModeBarEnum.True,
        Responsive = true,
        ToImageButtonOptions = new { format = "png", filename = "meter-data" }
    };
    /// <summary>
    /// The default layout groups bars side by side and labels the y axis in kWh; passing a Layout
    /// replaces all of it, not just single settings.
    /// </summary>
    [Parameter]
    public Layout Layout { get; set; } = new Layout()
    {
        BarMode = BarModeEnum.Group,
        Title = new Plotly.Blazor.LayoutLib.Title { Text = "4000000000", X = .02m },
        YAxis = new List<Plotly.Blazor.LayoutLib.YAxis>() { new Plotly.Blazor.LayoutLib.YAxis()
        {
            Title = new Plotly.Blazor.LayoutLib.YAxisLib.Title()
            {
                Text = "Usage (kWh)",
            },
        } }
    };
    [Parameter]
    public ControlChartViewModel Item { get; set; }
    [Parameter]
    public AlsalioChartType? ChartType { get; set; }
    [Parameter]
    public string Tooltip { get; set; }
    [Parameter]
    public string ChartContainerStyle { get; set; }
    [Parameter]
    public IList<ITrace> Data { get; set; }
    [Parameter]
    public Func<ControlChartViewModel, Task> OnDataDownLoad { get; set; }
    [Parameter]
    public string ChartAlertMessage { get; set; }
    [Parameter]
    public bool? Loading { get; set; }
    
    [Inject]
    protected IDialogService Dialog { get; set; }
    
    private IList<ITrace> _emptyData { get; set; } = new List<ITrace>();
    private bool _loading;
    private bool _error;

    /// <summary>
    /// The checks run in order. Loading true wins and leaves _error as it was. Otherwise null or
    /// empty Data sets _error, and a non-empty list clears both flags. Example: Loading false with
    /// zero traces gives _loading false and _error true.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Loading == true)
        {
            _loading = true;
        }
        else if (Data == null)
        {
            _loading = false;
            _error = true;
        }
        else if (object.Equals(Data, new List<ITrace>()) || Data.Count == 0)
        {
            _loading = false;
            _error = true;
        }
        else
        {
            _loading = false;
            _error = false;
        }

        // Redraws the existing Plotly figure with the current Data and Layout; on the first pass
        // no chart is rendered yet, so this is skipped.
        _chart?.React();
        StateHasChanged();
    }

    private Task OnDataDownloadClick()
    {
        // Passes the current Item to the callback; with no callback the click completes at once.
        return OnDataDownLoad?.Invoke(Item) ?? Task.CompletedTask;
    }

    private void OpenDialog()
    {
        DialogOptions options = new DialogOptions()
        {
            CloseButton = true,
            CloseOnEscapeKey = true,
            MaxWidth = MaxWidth.ExtraLarge,
            FullWidth = true
        };
        // The dialog gets the same parameter values, so the enlarged chart is given this
        // component's Config, Layout and Data objects.
        var parameters = new DialogParameters
        {
            { "ChartId", ChartId },
            { "ShowToolBar", ShowToolBar },
            { "ChartType", ChartType },
            { "Config", Config },
            { "Layout", Layout },
            { "Data", Data }
        };

        // The dialog title is the layout's title text, or null when Layout or its Title is
        // missing.
        Dialog?.Show<AlsalioChartDialog>(Layout?.Title?.Text, parameters, options);
    }
}
