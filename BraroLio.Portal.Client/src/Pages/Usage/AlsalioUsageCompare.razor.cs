using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Client.ViewModel.Chart;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Usage;

/// <summary>
/// Represents a component that displays usage charts, either as single charts or as comparison charts,
/// with a toolbar for the date range, aggregation level, view mode and number of charts per row.
/// </summary>
[Authorize]
public partial class AlsalioUsageCompare : ComponentBase
{
    /*PROPERTIES*/
    #region PROPERTIES

    [Inject]
    protected IService PortalService { get; set; }

    [Parameter] public MudBlazor.DateRange DateRange { get; set; }

    [Parameter] public List<ChartViewModel> SingleChartList { get; set; }
    [Parameter] public List<ChartViewModel> ComparisonChartList { get; set; }

    [Parameter]
    public EventCallback<MudBlazor.DateRange> OnChangeDate { get; set; }

    [Parameter]
    public EventCallback<AggregationLevel> OnChangeAggregationLevel { get; set; }

    [Parameter]
    public Func<ChartViewModel, Task> OnDataDownLoad { get; set; }

    [Parameter]
    public List<string> IdList { get; set; }
    #endregion

    private bool _isSingleView;
    /// <summary>
    /// Stays 0 until the toolbar first reports a charts-per-row value.
    /// </summary>
    private int _chartItemGrid;
    /*METHODS*/
    #region METHODS
    #region PRIVATE METHODS
    private void OnChangeViewMode(bool isSingleView)
    {
        // Stores the toolbar's flag, so a true value from the toolbar shows the
        // single charts, not the comparison grid.
        _isSingleView = isSingleView;
        StateHasChanged();
    }

    private void UpdateChartCountPerRow(int chartsPerRow)
    {
        // MudItem xs spans columns of a 12-column row, so the width is 12 divided by charts per
        // row, e.g. 3 per row gives 4 each. Any other count falls back to two per row.
        _chartItemGrid = chartsPerRow switch
        {
            1 => 12,
            2 => 6,
            3 => 4,
            4 => 3,
            _ => 6,
        };

        StateHasChanged();
    }
    #endregion
    #endregion
}
