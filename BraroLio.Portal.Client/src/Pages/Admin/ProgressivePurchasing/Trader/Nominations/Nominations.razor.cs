/*
 * Renders an organisation's contract nominations with a filter panel and incremental paging. On
 * initialisation the page awaits the cascaded org service. The first parameter pass loads
 * products, customers, purchase groups and statuses, builds the filter dropdowns from them, and
 * fetches page one. Picking a customer narrows the purchase-group dropdown. A lookup copies the
 * current filter values into the shared query object and reloads from page one. Load more reuses
 * that query object to fetch and append the next page, using the paging state recorded by the
 * previous fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Client.ViewModel.ContractNomination;
using BraroLio.Settlements.FrontEnd.SharedModel;
using Microsoft.AspNetCore.Components.Web;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations;

[Layout(typeof(Shared.MainLayout))]
[Route("/Org/{OrgCode}/Trader/Nominations")]
[Authorize]
public partial class Nominations : ComponentBase
{
    [Inject]
    protected NavigationManager NavManager { get; set; }

    #region Properties

    [Inject]
    public IDialogService DialogService { get; set; }

    [Parameter]
    public required string OrgCode { get; set; }

    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }

    [Inject]
    private AlsalioPortalService PortalService { get; set; }

    /// <summary>
    /// Comes from the cascaded provider and stays null when no provider is cascaded; GetCustomers
    /// tolerates that null.
    /// </summary>
    private OrgService _orgService;

    #endregion

    #region Private Properties

    private List<PpProductItemDto> _products = new();
    private List<PurchaseGroupItemDto> _purchaseGroups = new();
    private List<CustomerItemDto> _customers = new();
    private List<NominationStatusEnum> _nominationStatuses = new();
    private CustomerItemDto _selectedCustomer;
    private bool _isFirstLoad = true;
    /// <summary>
    /// Set only by the customer dropdown callback, then consumed and reset by FilterValuesChanged,
    /// so the purchase-group refresh runs only after a customer change.
    /// </summary>
    private bool _customersChanged = false;
    private bool _loading = false;
    /// <summary>
    /// OnParametersSetAsync runs on every parameter change, and this flag keeps the full load to
    /// once.
    /// </summary>
    private bool _fetchedData;
    /// <summary>
    /// Paging state is overwritten by every GetContractNominations call and drives both the
    /// load-more button and the next page number.
    /// </summary>
    private int _totalPage = 0;
    private int _currentPage = 0;
    private bool _showLoadMore = false;

    /// <summary>
    /// These keys are the filter labels, and the customer key is also the key looked up in the
    /// values dictionary passed to FilterValuesChanged.
    /// </summary>
    private string _nominationNumberFilterKey = "Nomination Number";
    private string _customerFilterKey = "Customer";
    private string _ppGroupFilterKey = "Pp Group";
    private string _productFilterKey = "Product";
    private string _nominationStatusFilterKey = "Status";
    private List<AlsalioFilterItem> _filterItems = new();

    private AlsalioFilterItem _nominationNumberFilterItem;
    private AlsalioFilterItem _customerFilterItem;
    private AlsalioFilterItem _purchaseGroupFilterItem;
    private AlsalioFilterItem _productFilterItem;
    private AlsalioFilterItem _nominationStatusFilterItem;


    /// <summary>
    /// One query object is kept and mutated across lookups and load-more calls, so filters set by
    /// the last lookup persist until the next lookup.
    /// </summary>
    private ContractNominationQueryDto _queryDto = new ContractNominationQueryDto
    {
        PageNum = 1,
        PageSize = 10
    };

    private List<ContractNominationViewModel> _contractNominations = new();
    private AlsalioDataGrid<ContractNominationViewModel> _alsalioDataGrid = new AlsalioDataGrid<ContractNominationViewModel>();

    #endregion

    #region Lifecycle Events

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Without a cascaded provider the method returns early and _orgService stays null.
        if (OrgServiceProvider == null)
            return;

        _orgService = await OrgServiceProvider;
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (!_contractNominations.Any() && !_fetchedData)
        {
            _loading = true;
            // The lookup lists must be filled before SetFilterItems, because each filter builder
            // copies its list into DataWithKeyList at creation time.
            _products = await GetProducts();
            _customers = await GetCustomers();
            _purchaseGroups = await GetPurchaseGroups();
            _nominationStatuses = GetNominationStatuses();

            SetFilterItems();
            // The first fetch uses the initial query, which is page 1 with size 10 and no filters
            // set.
            _contractNominations = await GetContractNominations();
            _loading = false;

            _alsalioDataGrid.OnResetClick();
            _fetchedData = true;
            StateHasChanged();
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Keys are purchase-group ids as strings, which is the form BuildQueryDto parses back with
    /// int.Parse; entries are sorted by display name.
    /// </summary>
    private List<KeyValuePair<string, string>> PurchaseGroupDataList()
    {
        return _purchaseGroups
            .OrderBy(x => x.PurchaseGroupName)
            .Select(x => new KeyValuePair<string, string>(x.PurchaseGroupId.ToString(), x.PurchaseGroupName))
            .ToList();
    }

    private async Task<List<ContractNominationViewModel>> GetContractNominations()
    {
        var result = await _orgService.Api.ContractNomination.ListAsync(_queryDto);
        _currentPage = result.PageNum;
        _totalPage = result.TotalPages;
        // Load more shows only when pages exist and the returned page is not the last: page 2 of 5
        // gives true, page 5 of 5 gives false, and 0 total pages gives false.
        _showLoadMore = _totalPage > 0 && _totalPage != _currentPage;
        _isFirstLoad = false;
        return result.Items.Select(ToViewModel).ToList();
    }

    private List<NominationStatusEnum> GetNominationStatuses()
    {
        // Returns every enum value in declaration order, and each value becomes one status
        // dropdown option.
        return Enum.GetValues(typeof(NominationStatusEnum)).OfType<NominationStatusEnum>().ToList();
    }

    private async Task<List<PurchaseGroupItemDto>> GetPurchaseGroups()
    {
        var queryDto = new PurchaseGroupQueryDto();

        // With no customer selected the query has no customer id, so the list is not narrowed by
        // customer.
        if (_selectedCustomer != null)
        {
            queryDto.CustomerId = _selectedCustomer.CustomerId;
        }

        var result = await _orgService.Api.PurchaseGroup.ListAsync(queryDto);
        return result.Items;
    }

    private async Task<List<CustomerItemDto>> GetCustomers()
    {
        // Copies the org service's customers and marks each one Active; a null org service yields
        // an empty list.
        var customers = _orgService?.Customers.Select(customerItem =>
            new CustomerItemDto
            {
                CustomerCode = customerItem.CustomerCode,
                CustomerId = customerItem.CustomerId,
                CustomerName = customerItem.CustomerName,
                Active = true,
                OrgId = customerItem.OrgId,
                ExternalIntIdRef = customerItem.ExternalIntIdRef
            }).ToList() ?? new List<CustomerItemDto>();

        // The work is synchronous, so the list is wrapped in a completed task to fit the async
        // loading sequence.
        return await Task.FromResult(customers);
    }

    private async Task<List<PpProductItemDto>> GetProducts()
    {
        // Products are fetched through the portal service for the route's OrgCode, not through
        // _orgService.
        var result = await PortalService.Api.Org[OrgCode].PurchaseContract.ListProductsAsync(new PpProductQueryDto());
        return result.Items;
    }    

    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        // Changes to any other filter pass through here without effect; they are applied only when
        // a lookup is run.
        if (_customersChanged)
        {
            var customerValue = values[_customerFilterKey];
            // An empty value clears the selected customer, and a non-empty value must match a
            // loaded customer id or First throws.
            _selectedCustomer = customerValue.HasValue()
                ? _customers.First(x => x.CustomerId == int.Parse(customerValue)) : null;
            _purchaseGroups = await GetPurchaseGroups();
            // If the selected group is absent from the narrowed list, the selection is cleared.
            // For example, group 7 is cleared when the new customer's groups are 3 and 4.
            var selectedPurchaseGroup = _purchaseGroupFilterItem.Ref.GetControlValue();
            if (!string.IsNullOrEmpty((string)selectedPurchaseGroup) && !_purchaseGroups.Any(x => x.PurchaseGroupId.ToString() == (string)selectedPurchaseGroup))
            {
                await _purchaseGroupFilterItem.Ref.ClearFilterItem();
            }
            // The dropdown data is replaced only after the stale selection has been checked, so it
            // always shows the list for the current customer.
            _purchaseGroupFilterItem.DataWithKeyList = PurchaseGroupDataList();
            _customersChanged = false;
            StateHasChanged();
        }
        await Task.CompletedTask;
    }

    private void BuildQueryDto()
    {
        // Reads each control's current value, and an empty selection becomes a null id so that
        // filter is not applied.
        _queryDto.NominationNumber = (string)_nominationNumberFilterItem.Ref.GetControlValue();

        var customerValue = (string)_customerFilterItem.Ref.GetControlValue();
        _queryDto.CustomerId = customerValue.HasValue() ? int.Parse(customerValue) : null;

        var purchaseGroupValue = (string)_purchaseGroupFilterItem.Ref.GetControlValue();
        _queryDto.PurchaseGroupId = purchaseGroupValue.HasValue() ? int.Parse(purchaseGroupValue) : null;

        var productValue = (string)_productFilterItem.Ref.GetControlValue();
        _queryDto.ProductId = productValue.HasValue() ? int.Parse(productValue) : null;

        var nominationStatusValue = (string)_nominationStatusFilterItem.Ref.GetControlValue();
        // The status dropdown stores enum names as its keys, so the name is parsed back to the
        // enum and then sent as its integer value.
        _queryDto.NominationStatusId = nominationStatusValue.HasValue()
            ? (int)Enum.Parse<NominationStatusEnum>(nominationStatusValue) : null;
    }

    private void SetFilterItems()
    {
        _nominationNumberFilterItem = NominationNumberFilterItem();
        _customerFilterItem = CustomerFilterItem();
        _purchaseGroupFilterItem = PurchaseGroupFilterItem();
        _productFilterItem = ProductFilterItem();
        _nominationStatusFilterItem = NominationStatusFilterItem();

        // The filters appear in this order.
        _filterItems = [_nominationNumberFilterItem, _customerFilterItem, _purchaseGroupFilterItem,
            _productFilterItem, _nominationStatusFilterItem];
    }

    /// <summary>
    /// Option keys are enum names, which BuildQueryDto parses back, and the display text comes from
    /// GetDescription.
    /// </summary>
    private AlsalioFilterItem NominationStatusFilterItem()
    {
        return new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.SingleSelectionDropdown,
            Label = _nominationStatusFilterKey,
            ValuesChanged = (value) =>
            {
                return Task.CompletedTask;
            },
            DataWithKeyList = _nominationStatuses.Select(x => new KeyValuePair<string, string>(x.ToString(),
                x.GetDescription())).ToList(),
            GridStyle = "padding:12px 12px 8px 12px",
            Width = 4
        };
    }

    private AlsalioFilterItem ProductFilterItem()
    {
        return new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.SingleSelectionDropdown,
            Label = _productFilterKey,
            ValuesChanged = (value) =>
            {
                return Task.CompletedTask;
            },
            DataWithKeyList = _products.Select(x => new KeyValuePair<string, string>(x.ProductId.ToString(),
                x.ProductCode)).ToList(),
            GridStyle = "padding:12px 12px 0px 12px",
            Width = 4
        };
    }

    private AlsalioFilterItem PurchaseGroupFilterItem()
    {
        return new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.SingleSelectionDropdown,
            Label = _ppGroupFilterKey,
            ValuesChanged = (value) =>
            {
                return Task.CompletedTask;
            },
            DataWithKeyList = PurchaseGroupDataList(),
            GridStyle = "padding:12px 12px 12px 12px",
            Width = 4
        };
    }

    private AlsalioFilterItem CustomerFilterItem()
    {
        return new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.SingleSelectionDropdown,
            Label = _customerFilterKey,
            ValuesChanged = (value) =>
            {
                // This is the only filter callback with an effect; it marks the customer change
                // for FilterValuesChanged.
                _customersChanged = true;
                return Task.CompletedTask;
            },
            DataWithKeyList = _customers.Select(x => new KeyValuePair<string, string>(x.CustomerId.ToString(),
                x.CustomerName)).ToList(),
            GridStyle = "padding:28px 12px 0px 12px",
            Width = 4
        };
    }

    private AlsalioFilterItem NominationNumberFilterItem()
    {
        return new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.Text,
            Label = _nominationNumberFilterKey,
            GridStyle = "padding:28px 12px 8px 12px",
            ValuesChanged = (value) =>
            {
                return Task.CompletedTask;
            },
            Width = 6
        };
    }

    /// <summary>
    /// Runs from the UI as async void. It restarts at page 1 with the current filter values. Any
    /// exception is discarded and leaves the previous rows in place, while finally still clears the
    /// loading flag and re-renders.
    /// </summary>
    private async void OnLookupNominations()
    {
        _loading = true;
        try
        {
            _queryDto.PageNum = 1;

            BuildQueryDto();
            _contractNominations = await GetContractNominations();

            // Resets the grid after the rows are replaced, as is also done after the first load.
            _alsalioDataGrid.OnResetClick();
        }
        catch (Exception)
        {
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }

    private async void OnLoadMoreNominations()
    {
        _loading = true;
        try
        {
            // Requests the page after the one last returned, while keeping the filters applied by
            // the last lookup because BuildQueryDto is not called here.
            _queryDto.PageNum = _currentPage + 1;
            var nextPage = await GetContractNominations();
            // Appends the new page to the loaded rows instead of replacing them.
            _contractNominations = _contractNominations.Concat(nextPage).ToList();
        }
        catch (Exception)
        {
        }
        finally
        {
            _loading = false;
            StateHasChanged();
        }
    }
    
    /// <summary>
    /// The volume cast to int drops any fraction. The price is rounded to two places with the
    /// default midpoint-to-even rule, so 12.345 becomes 12.34. The last-updated time falls back to
    /// the creation time when no modification time exists.
    /// </summary>
    private ContractNominationViewModel ToViewModel(ContractNominationItemDto itemDto)
    {
        return new ContractNominationViewModel
        {
            ContractNominationId = itemDto.ContractNominationId,
            NominationNumber = itemDto.NominationNumber,            
            PurchaseGroupName = itemDto.PurchaseGroupName,
            ProductPeriodCode = itemDto.ProductPeriodCode,
            NominationVolume = itemDto.NominationVolume.HasValue ? (int)itemDto.NominationVolume.Value : null,
            NominationPrice = Math.Round(itemDto.NominationPrice, 2),
            NominationStatus = itemDto.NominationStatus,
            ForcedNomination = itemDto.ForcedNomination,
            CounterOfferNomination = itemDto.CounterOfferNomination,
            LastUpdatedTimeStampUtc = itemDto.ModifiedTimeStampUtc ?? itemDto.CreatedTimeStampUtc
        };
    }

    /// <summary>
    /// The detail link uses the nomination number and not the nomination id.
    /// </summary>
    private string GetNominationDetailUrl(ContractNominationViewModel contextItem)
    {
        return $"/org/{OrgCode}/Nomination/{contextItem.NominationNumber}";
    }

    #endregion
}
