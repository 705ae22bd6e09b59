/*
 * Draws a stacked bar chart of daily consumption against generation for the DataFrame passed in.
 * OnInitializedAsync groups the frame's rows by day through MeterDataHelper and turns them into
 * two bar traces held in _data, which the chart reads together with _layout and _config. After the
 * first render a JavaScript helper is called with the chart id, and the component re-renders. The
 * traces are built only during initialisation, so a later change to the DataFrame parameter does
 * not rebuild them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib.YAxisLib;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Chart;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Sites;

[Authorize]
public partial class ChartSummary : ComponentBase
{
    private PlotlyChart _chart = null!;
    [Inject] protected IJSRuntime JsRuntime { get; set; } = null!;
    [Parameter] public DataFrame DataFrame { get; set; } = null!;
    private string _id = "usage-graph";

    private Config _config = new()
    {
        DisplayModeBar = DisplayModeBarEnum.True,
        Responsive = true
    };

    /// <summary>
    /// Stack mode puts each day's generation bar on top of its consumption bar, both measured on
    /// the single kWh axis.
    /// </summary>
    private Layout _layout = new Layout
    {
        BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Stack,
        Colorway = ChartViewModel.Colorway,
        YAxis =
        [
            new Plotly.Blazor.LayoutLib.YAxis { Title = new Title { Text = "kWh" } }
        ]
    };

    private IList<ITrace> _data = null!;

    protected override async Task OnInitializedAsync()
    {
        if (DataFrame?.Data != null)
        {
            UpdateDataTimeOfUse(DataFrame);
        }

        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            if (JsRuntime != null)
            {
                await JsRuntime.InvokeVoidAsync("elementAddClass", _id, ".modebar-container", "{ 'display': 'none' }");
                StateHasChanged();
            }
        }
    }

    private void UpdateDataTimeOfUse(DataFrame dataFrame)
    {
        var dayLabels = new List<object>();
        var generationData = new List<object>();
        var consumptionData = new List<object>();

        var groupedMdqDates = MeterDataHelper.GetGroupedMeterDataSummary(dataFrame);
        foreach (var meterData in groupedMdqDates)
        {
            dayLabels.Add(meterData.day);
            consumptionData.Add(meterData.consumption);
            generationData.Add(meterData.generation);
        }
        
        _data = new List<ITrace>
        {
            new Bar
            {
                X = dayLabels,
                Y = consumptionData,
                Name = "Consumption"
            },
            new Bar
            {
                X = dayLabels,
                Y = generationData,
                Name = "Generation"
            }
        };
        // During initialisation the chart reference is still null, because Blazor assigns
        // component references only after rendering, so this call is skipped and the first render
        // reads _data directly.
        _chart?.React();
    }
}
