/*
 * Shows unreconciled reconciliation results for one organisation in a server-paged MudBlazor data
 * grid. Parameter changes pick the service for OrgCode and set the starting search text. The grid
 * then calls LoadTaldazaReconciliationData, which builds a query with GenerateQuery from the
 * grid's paging and sorting, the search text and the selected distributor, then maps each grouped
 * result into a view model. Search changes and the filter action both reload the grid through that
 * same path.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

public partial class UnReconciledTab
{
    [Inject]
    private ITaldazaServiceFactory ServiceFactory { get; set; } = default!;

    private ITaldazaService _taldazaService = null!;

    [Parameter]
    public string OrgCode { get; set; } = string.Empty;

    [Parameter]
    public string? InvoiceNumber { get; set; }

    [Parameter]
    public string? InvoiceNumbersCommaSeperated { get; set; }

    [Parameter]
    public string? Nmi { get; set; }

    [Parameter]
    public EventCallback<string> OnError { get; set; }

    [Parameter]
    public List<DistributorItemDto> Distributors { get; set; } = [];

    private string _pageLoadError = string.Empty;
    private MudDataGrid<ReconResultMultiGroupedViewModel> _dataGrid = new();

    private string _searchString = string.Empty;

    private string _selectedDistributor = string.Empty;

    protected override Task OnParametersSetAsync()
    {
        // Recreated on every parameter set, so a changed OrgCode takes effect on the next grid
        // load.
        _taldazaService = ServiceFactory.CreateService(OrgCode);

        // Later checks overwrite earlier ones: comma-separated invoice numbers beat Nmi, which
        // beats InvoiceNumber. If all three are empty, the previous search text is kept.
        if (!string.IsNullOrEmpty(InvoiceNumber))
        {
            _searchString = InvoiceNumber;
        }

        if (!string.IsNullOrEmpty(Nmi))
        {
            _searchString = Nmi;
        }

        if (!string.IsNullOrEmpty(InvoiceNumbersCommaSeperated))
        {
            _searchString = InvoiceNumbersCommaSeperated;
        }

        return base.OnParametersSetAsync();
    }

    private async Task OnFilterClicked()
    {
        await _dataGrid.ReloadServerData();
    }

    private async Task<GridData<ReconResultMultiGroupedViewModel>> LoadTaldazaReconciliationData(GridState<ReconResultMultiGroupedViewModel> state)
    {
        try
        {
            // Distributors are fetched only when the parent passed none, and the fetched list is
            // kept for later loads.
            if (Distributors.Count == 0)
            {
                Distributors = (await _taldazaService.Distributor.ListAsync(new DistributorQueryDto())).Items;
            }

            var taldazaReconciliationQuery = GenerateQuery(state);
            var queryResult = await _taldazaService.ReconciliationResult.ListGroupedAsync(taldazaReconciliationQuery);
            var items = queryResult.Items.Select(x => new ReconResultMultiGroupedViewModel
            {
                BillingInvoiceLineItems = x.BillingInvoiceLineItems,
                TaldazaInvoiceLineItems = x.TaldazaInvoiceLineItems,
                ReconciliationMethod = x.ReconciliationMethod,
                TaldazaInvoiceNumbers = x.TaldazaInvoiceNumbers,
                TaldazaLineItemIds = x.TaldazaLineItemIds,
                DistributorCode = x.DistributorCode,
                InvoiceCheckListId = x.InvoiceCheckListId,
                GroupId = x.GroupId,
                BillingLineItemIds = x.BillingLineItemIds,
                Nmi = x.Nmi,
            }).ToList();
            return new GridData<ReconResultMultiGroupedViewModel>
            {
                Items = items,
                TotalItems = queryResult.TotalCount
            };
        }
        catch (Exception e)
        {
            // On failure, the error goes to OnError and an empty page is returned. StateHasChanged
            // runs only on this path, because the success path returns early.
            _pageLoadError = e.GetExceptionMessage();
            await OnError.InvokeAsync(_pageLoadError);
        }

        StateHasChanged();
        return new GridData<ReconResultMultiGroupedViewModel>();
    }

    private ReconciliationResultQueryDto GenerateQuery(GridState<ReconResultMultiGroupedViewModel> state)
    {
        var guidToNameMap = new Dictionary<string, string>();

        // Grid sort keys are column property names. This maps each one to its column title for the
        // ordering string, and "Diff Total" is sent as "Diff".
        foreach (var column in _dataGrid.RenderedColumns)
        {
            if (!string.IsNullOrEmpty(column.PropertyName))
            {
                var columnTitle = column.Title == "Diff Total" ? "Diff" : column.Title;
                guidToNameMap[column.PropertyName] = columnTitle!;
            }
        }

        // For example, sorting by a column titled Nmi ascending, then Diff Total descending, gives
        // "Nmi ASC, Diff DESC". Keys with no matching column pass through unchanged, and no sort
        // gives an empty string.
        var ordering = string.Join(", ", state.SortDefinitions.Select(x => (guidToNameMap.ContainsKey(x.SortBy) ? guidToNameMap[x.SortBy] : x.SortBy) + " " + (x.Descending ? "DESC" : "ASC")));

        // The grid's page index starts at zero, so page 0 is requested as PageNum 1.
        var reconResultQueryDto = new ReconciliationResultQueryDto { PageNum = state.Page + 1, PageSize = state.PageSize, OrderBy = ordering, DistributorCode = _selectedDistributor };

        if (_searchString != string.Empty)
        {
            reconResultQueryDto.Search = _searchString;
        }

        // Results are always limited to unreconciled ones, whatever the search or distributor.
        reconResultQueryDto.ReconMethod = SharedModel.Enums.eReconciliationMethod.Unreconciled;

        return reconResultQueryDto;
    }

    private async Task OnSearchStringChanged(string value)
    {
        _searchString = value;
        // The reload goes back through GenerateQuery, which reads the new text.
        await _dataGrid.ReloadServerData();
    }

}
