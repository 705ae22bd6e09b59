/*
 * Feeds a server-paged MudBlazor data grid with reconciliation results for one organisation.
 * Parameters set the service and the starting search, and the grid calls the loader for each page.
 * A search change stores the new text and asks the grid to reload, which calls the loader again.
 * Load failures go to the parent through OnError.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

/// <summary>
/// Reconciliation results line by line, whatever their method, searched by the invoice number(s)
/// or NMI of the route and filtered by distributor.
/// </summary>
public partial class DetailsTab
{
    [Inject]
    private ITaldazaServiceFactory ServiceFactory { get; set; } = default!;

    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public string? InvoiceNumber { get; set; }
    [Parameter] public string? InvoiceNumbersCommaSeperated { get; set; }
    [Parameter] public string? Nmi { get; set; }
    [Parameter] public EventCallback<string> OnError { get; set; }
    [Parameter] public List<DistributorItemDto> Distributors { get; set; } = [];

    private ITaldazaService _taldazaService = null!;
    private MudDataGrid<ReconciliationResultItemDto> _dataGrid = new();
    private string _searchString = string.Empty;
    private string _selectedDistributor = string.Empty;

    protected override void OnParametersSet()
    {
        // Runs on every parameter update, so a new service is built each time. The search prefers
        // the comma-separated numbers, then NMI, then the single invoice number; with all three
        // null a typed search is kept.
        _taldazaService = ServiceFactory.CreateService(OrgCode);
        // The same search the UnReconciled tab takes from the route.
        _searchString = InvoiceNumbersCommaSeperated ?? Nmi ?? InvoiceNumber ?? _searchString;
    }

    private async Task<GridData<ReconciliationResultItemDto>> LoadReconciliationDetails(GridState<ReconciliationResultItemDto> state)
    {
        try
        {
            // The grid's page index starts at 0 and the API's at 1: grid page 0 is sent as PageNum
            // 1.
            var query = new ReconciliationResultQueryDto
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                DistributorCode = _selectedDistributor,
                Search = _searchString
            };
            var result = await _taldazaService.ReconciliationResult.ListAsync(query);
            return new GridData<ReconciliationResultItemDto> { Items = result.Items, TotalItems = result.TotalCount };
        }
        catch (Exception e)
        {
            await OnError.InvokeAsync(e.GetExceptionMessage());
            // An empty grid result is returned so the grid shows no rows instead of failing.
            return new GridData<ReconciliationResultItemDto>();
        }
    }

    private async Task OnSearchStringChanged(string value)
    {
        _searchString = value;
        await _dataGrid.ReloadServerData();
    }
}
