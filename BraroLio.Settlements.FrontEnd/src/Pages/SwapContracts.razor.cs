/*
 * A Blazor page that lists an organization's settlement contracts in a server-paged MudDataGrid,
 * filters them by contract name, and starts syncs of one contract or all of them. Every grid load
 * and every sync calls the settlement service obtained from the injected provider. Searching,
 * clearing the filter and syncing one contract reload the grid, which calls LoadContracts with its
 * page state. Exceptions are caught and their message is kept in _errorMessage.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Common.Helpers;
using BraroLio.Common.Models;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages;

[Microsoft.AspNetCore.Authorization.Authorize]
[Route("/Org/{OrgCode}/settlements/Contracts")]
public partial class SwapContracts : ComponentBase
{
    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public string? ParticipantCode { get; set; }
    [Inject] private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
    [Inject] private NavigationManager _nav { get; set; } = null!;
    private ISettlementService SettlementService { get; set; } = null!;
    private OrgOption _orgOptions = new();
    private string _errorMessage = string.Empty;
    private List<SharedModel.ContractItemDto> _contracts = new();
    private MudDataGrid<ContractItemDto>? _dataGrid;
    private string _searchString = string.Empty;
    private bool _isLoading = false;

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override async Task OnParametersSetAsync()
    {
        // LoadContracts and the sync handlers all call this service, so they depend on it being
        // set here first.
        SettlementService = await SettlementClient.GetSettlementService();
    }
    private async Task SyncContract(ContractItemDto item)
    {
        try
        {
            await SettlementService.Contracts.SyncContract(item.ContractName,DateTime.Now,true);

            // Reloading makes the grid fetch the current page again, so it shows the contract
            // after the sync.
            await _dataGrid!.ReloadServerData();

        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message ?? "Error syncing Contract. Please try again later.";
        }
    }


    private async Task<GridData<ContractItemDto>> LoadContracts(
     GridState<ContractItemDto> args)
    {
        try
        {
            _isLoading = true;
            // The grid's page and page size are passed straight through, and the current search
            // text is used as the contract-name filter.
            var queryResult = await SettlementService.Contracts.ListAsync(new  ContractQueryDto
            {
                ContractName = _searchString,
                PageNum = args.Page,
                PageSize = args.PageSize
            });
            _isLoading = false;
            // Re-renders the page so the cleared loading flag is shown.
            StateHasChanged();
            return new GridData<ContractItemDto>
            {
                TotalItems = queryResult.TotalCount,
                Items = queryResult.Items
            };
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message ?? "Error loading Contracts. Please try again later.";
        }
        _isLoading = false;
        // On failure the grid gets an empty result and shows no rows.
        return new GridData<ContractItemDto>();
    }
    private Task OnSearchStringChanged(string searchString)
    {
        // The text is stored before the reload because LoadContracts reads _searchString to build
        // its query.
        _searchString = searchString;
        return _dataGrid!.ReloadServerData();
    }

    private Task OnClearFilters()
    {
        _searchString = string.Empty;

        return _dataGrid!.ReloadServerData();
    }
    private async Task OnSyncContractsClicked()
    {
        try
        {
            _isLoading = true;
            // Syncs all contracts as of the current local time, but the grid is not reloaded
            // afterwards.
            await SettlementService.Contracts.SyncContracts(DateTime.Now, false);
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message ?? "Error syncing Contracts. Please try again later.";
        }
        _isLoading = false;
    }

    private bool GetSelectedStatus(ContractItemDto item)
    {
        return false;
    }

    private void OnSelectedItemsChanged(ContractItemDto item, bool val)
    {

    }
}
