/*
 * Shows the customer accounts granted to the displayed user and lets an editor add, re-point or
 * remove those grants through the org service API. OnInitializedAsync awaits the cascading org
 * service and checks Modify permission, and OnParametersSetAsync then builds the customer picker
 * and loads the user's grants. Every load goes through FetchUserAccountList, which passes the API
 * result to SetUserAccountList. That method turns each grant DTO into a grid row and records the
 * granted account numbers for the add dialog. The add, edit and delete handlers all call the API
 * and then reload through the same path rather than patching rows locally.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.Pages;
using static BraroLio.Portal.Client.Components.UI.ProfileNew.CommonUserProfile;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.Dashboard;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using General = BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

[Authorize]
public partial class GrantCustomerAccess : ComponentBase
{
    [Inject] private General.AlsalioPortalService PortalService { get; set; }
    [Inject] public IDialogService DialogService { get; set; }
    /// <summary>
    /// Awaited once in OnInitializedAsync; when nothing cascades, _orgService stays null and the
    /// API-backed methods below check for it and return early or return an empty result.
    /// </summary>
    [CascadingParameter] public Task<General.OrgService> OrgServiceProvider { get; set; }
    [Parameter]
    public required UserDisplay DisplayUser { get; set; } = new UserDisplay();
    [Parameter]
    public required List<UserDataDto.CustomerItem> CustomerGrantList { get; set; }
    [Parameter]
    public Func<UserQueryDto, Task<List<UserDataDto.CustomerItem>>>? OnFetchCustomerGrantList { get; set; }


    /// <summary>
    /// Held per component instance; it is replaced on each
    /// fetch.
    /// </summary>
    public List<UserAccountItemDto> UserAccountList { get; set; } = new List<UserAccountItemDto>();
    /// <summary>
    /// Replaced by OnSelectedItemsChanged from the grid selection; OnAccessDelete sends the
    /// UserAccountId of each entry in one bulk delete and then empties it.
    /// </summary>
    public List<CustomerAccountItem> _selectedAccounts = new List<CustomerAccountItem>();
    /// <summary>
    /// Bound to the grid; SetUserAccountList clears and refills this same instance
    /// rather than assigning a new list.
    /// </summary>
    public List<CustomerAccountItem> CustomerAccountGrantList { get; set; } = new List<CustomerAccountItem>();

    /// <summary>
    /// Reset to empty on every parameter set, so an error from an earlier action is not shown once
    /// the parent passes parameters again.
    /// </summary>
    private string _errorMessage = string.Empty;
    private string _titleAddButton = "Add Customer & Accounts";
    /// <summary>
    /// Set in OnInitializedAsync from the Modify check on "/org/user"; stays false when no org
    /// service cascades.
    /// </summary>
    private bool _canEditUser { get; set; }
    /// <summary>
    /// Customer choices for the picker, projected from _orgService.Customers; the empty check keeps
    /// later parameter sets from rebuilding it.
    /// </summary>
    private CustomerAccountItem[] _customerList = Array.Empty<CustomerAccountItem>();

    /// <summary>
    /// The row being edited; StartedEditingItem points it at the grid row object itself, so the
    /// customer and account pickers change that row in place.
    /// </summary>
    private CustomerAccountItem SelectedCustomerAccount = new CustomerAccountItem();
    /// <summary>
    /// Rebuilt by SetUserAccountList and passed to the add dialog as ExistingAccounts.
    /// </summary>
    private List<string> _selectedAccountNumbers = new List<string>();
    /// <summary>
    /// Set true only after a successful delete and reload, and cleared on each parameter set and on
    /// a cancelled add dialog.
    /// </summary>
    private bool _isSuccess = false;
    private General.OrgService? _orgService;
    private List<AlsalioFilterItem> FilterItems { get; set; } = new()
    {
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.KeySearch,
            Label = "Search",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = async value => Console.WriteLine($"Search: {value}"),
            Width = 6
        },
    };
    /// <summary>
    /// Accounts of the edited row's customer, sorted by account number; both account search and the
    /// default account pick read it. Filled by StartedEditingItem or SelectedCustomerChanged.
    /// </summary>
    private AccountItemViewModel[] _accountList = null!;
    /// <summary>
    /// Per-instance record of whose accounts are currently loaded; it is compared in OnParametersSetAsync
    /// to decide whether to refetch.
    /// </summary>
    public int UserId { get; set; }
    private AlsalioFilterGroup _alsalioFilterGroupRef = null!;
    public UserQueryDto _userQuery = new UserQueryDto
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize,
    };
    /// <summary>
    /// Sent by FetchUserAccountList with UserId overwritten on each call; once FilterValuesChanged
    /// swaps in a query with search text, that search also applies to reloads after adds and
    /// deletes.
    /// </summary>
    public UserAccountQueryDto _userAccountQuery = new UserAccountQueryDto
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize,
    };
    private bool _loading = false;

    protected override async Task OnInitializedAsync()
    {
        // Without an org service, _canEditUser stays false and OnParametersSetAsync also stops
        // before loading anything.
        if(OrgServiceProvider == null)
        {
            return;
        }
        _orgService = await OrgServiceProvider;        
        _canEditUser = await _orgService.AllowedAccess("/org/user", Permission.Modify);
        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        _isSuccess = false;
        _errorMessage = "";
        if(_orgService == null)
        {
            return;
        }
        if (_customerList == null || _customerList.Length == 0)
        {
            var data = _orgService.Customers.ToArray();
            // Each picker entry carries only id, code and name, using the same type as a grid row
            // so the picked item can be copied onto the edited row.
            _customerList = data.Select((customerItem) =>
           {
               return new CustomerAccountItem
               {
                   CustomerCode = customerItem.CustomerCode,
                   CustomerId = customerItem.CustomerId,
                   CustomerName = customerItem.CustomerName
               };
           }).ToArray();
        }
        // The list is fetched only when the displayed user differs from the loaded UserId, so
        // showing the same user again reuses the rows already held instead of calling the API.
        if (DisplayUser.UserId != UserId)
        {
            UserAccountList.Clear();
            await FetchUserAccountList();
        }
        await base.OnParametersSetAsync();
    }

    private async Task FetchUserAccountList()
    {
        if(_orgService == null)
        {
            return;
        }
        // UserId is recorded before the request, so if it fails OnParametersSetAsync does not
        // retry for this user until a different user is shown.
        UserId = DisplayUser.UserId;
        _userAccountQuery.UserId = UserId;
        _loading = true;
        // Renders the loading state before the awaited API call yields.
        StateHasChanged();
        try
        {
            // Only the Items of the first page are kept, with page size Options.MaxPageSize.
            UserAccountList = (await _orgService.Api.UserAccount.ListAsync(_userAccountQuery)).Items;
            SetUserAccountList(UserAccountList);
        }
        catch (Exception)
        {
            // SetUserAccountList is skipped on failure, so the grid keeps the rows it already
            // showed.
            _errorMessage = "Error fetching accounts for this user";
        }
        // No render here: callers such as FilterValuesChanged and the dialog and delete handlers
        // call StateHasChanged afterwards, and Blazor renders after OnParametersSetAsync
        // completes.
        _loading = false;
    }

    private async Task<AccountItemViewModel[]> GetAccountsForCustomer(string customerCode)
    {
        if(_orgService != null)
        {
            var customerAccounts = await _orgService.AccountsForCustomer(customerCode);
            if (customerAccounts.Items.Count > 0)
            {
                // The result is ordered by account number only, so entries are placed by number
                // rather than by their position in the hierarchy.
                var matchingAccounts = customerAccounts.Items.ToAccountItemViewModelListWithLevel().ToAccountFlatList().OrderBy(a => a.AccountNumber);
                _ = matchingAccounts.Where(x => x.NodeLevel == 1).ToList();
                return matchingAccounts?.ToArray() ?? Array.Empty<AccountItemViewModel>();
            }
        }
        return Array.Empty<AccountItemViewModel>();
    }

    /// <summary>
    /// The parameter shadows the component parameter CustomerGrantList; inside this method the name
    /// means the grant DTOs passed in.
    /// </summary>
    private void SetUserAccountList(List<UserAccountItemDto> CustomerGrantList)
    {
        UserId = DisplayUser.UserId;
        // Each DTO becomes one row whose Account holds only id, number and name; CustomerId is not
        // set and stays 0.
        CustomerAccountGrantList.Clear();
        foreach (var item in CustomerGrantList)
        {
            var account = new AccountItemViewModel
            {
                AccountId = item.AccountId,
                AccountNumber = item.AccountNumber,
                AccountName = item.AccountName,
            };
            var newCustomerAccountItem = new CustomerAccountItem
            {
                Account = account,
                CustomerName = item.CustomerName ?? "",
                CustomerCode = item.CustomerCode ?? "",
                UserAccountId = item.UserAccountId,
                UserId = item.UserId
            };
            CustomerAccountGrantList.Add(newCustomerAccountItem);
        }
        // Kept in step with the grid so the add dialog knows which account numbers are already
        // granted.
        _selectedAccountNumbers = CustomerAccountGrantList.Select(item => item.Account.AccountNumber).ToList();
    }

    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _loading = true;
        StateHasChanged();
        // The fresh query starts again at page 1; FetchUserAccountList fills in UserId.
        _userAccountQuery = ToUserAccountQueryDto(values);
        await FetchUserAccountList();
        _loading = false;
        StateHasChanged();
    }

    private UserAccountQueryDto ToUserAccountQueryDto(Dictionary<string, string> filterItems)
    {
        var query = new UserAccountQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
        };
        var search = filterItems["Search"];
        if (search != null)
        {
            query.Search = search;
        }
        return query;
    }

    private UserQueryDto ToUserQueryDto(Dictionary<string, string> filterItems)
    {
        var query = new UserQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
        };
        var search = filterItems["Search"];
        if (search != null)
        {
            query.Search = search;
        }
        return query;
    }

    /// <summary>
    /// async void handler: nothing awaits it, so dialog errors are caught here, and every path ends
    /// with StateHasChanged so the closing state is rendered.
    /// </summary>
    async void ShowAddNewAccountDialog()
    {
        try
        {
            var parameters = new DialogParameters
            {
                { "UserId", DisplayUser.UserId },
                { "ExistingAccounts", _selectedAccountNumbers },
            };
            var settings = new DialogOptions
            {
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                NoHeader = true,
                Position = DialogPosition.Center
            };
            // Result completes when the overlay closes; a confirmed close reloads the grants from
            // the API rather than using data returned by the dialog.
            var result = await (DialogService?.Show<BraroLio.Portal.Client.Pages.Admin.Users.CustomerPermissionOverlay>(null, parameters, settings))!.Result;
            if (result!.Canceled)
            {
                _isSuccess = false;
                _loading = false;
                _errorMessage = "";
            }
            else
            {
                await FetchUserAccountList();
            }
        }
        catch (Exception)
        {
            _errorMessage = "Error while adding this user to the selected group";
        }
        _loading = false;
        StateHasChanged();
        return;
    }

    void OnSelectedItemsChanged(IEnumerable<CustomerAccountItem> items)
    { 
        _selectedAccounts = items.ToList();
    }

    /// <summary>
    /// Sends only the row's account number, addressed by the grant's UserAccountId; the customer
    /// fields changed by the pickers are not part of the update built here.
    /// </summary>
    private async Task CommittedItemChanges(CustomerAccountItem selectedItem)
    {
        if(_orgService == null)
        {
            return;
        }
        var newAccountDto = new UserAccountUpdateDto
        {
            AccountNumber = selectedItem.Account.AccountNumber ?? ""
        };
        try
        {
            await _orgService.Api.UserAccount[selectedItem.UserAccountId].UpdateAsync(newAccountDto);
        }
        catch(Exception)
        {                
            _errorMessage = "Error while saving the account for this user";
        }
    }

    private async Task StartedEditingItem(CustomerAccountItem selectedItem)
    {
        SelectedCustomerAccount = selectedItem;
        // Loads the row's customer accounts so the account picker offers only that customer's
        // accounts.
        _accountList = await GetAccountsForCustomer(SelectedCustomerAccount.CustomerCode);
    }


    /// <summary>
    /// Copies the picked customer onto the edited row, then reloads its accounts and preselects the
    /// first, which is the lowest account number after the sort in GetAccountsForCustomer. With no
    /// accounts, the row keeps its previous Account.
    /// </summary>
    private async Task SelectedCustomerChanged(CustomerAccountItem selectedListItem)
    {
        SelectedCustomerAccount.CustomerId = selectedListItem.CustomerId;
        SelectedCustomerAccount.CustomerName = selectedListItem.CustomerName;
        SelectedCustomerAccount.CustomerCode = selectedListItem.CustomerCode;
        _accountList = await GetAccountsForCustomer(selectedListItem.CustomerCode);
        if (_accountList.Any())
        {
            SelectedCustomerAccount.Account = _accountList[0];
        }
    }

    /// <summary>
    /// Filters the in-memory customers by a case-insensitive name substring without calling the
    /// API; empty input returns every customer.
    /// </summary>
    private async Task<IEnumerable<CustomerAccountItem>> OnSearchCustomer(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return _customerList;
        }
        return await Task.FromResult(_customerList.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)));
    }

    private void SelectedAccountChanged(AccountItemViewModel selectedListItem)
    {
        SelectedCustomerAccount.Account = selectedListItem;
    }

    /// <summary>
    /// Each hit brings along all its descendants and all its ancestors. Example: with A as a root,
    /// B under A and C under B, searching B's number adds B, then C through AddChildAccounts, then
    /// A through the parent walk, and returns A, B, C sorted by number.
    /// </summary>
    private async Task<IEnumerable<AccountItemViewModel>> OnSearchAccount(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return _accountList;
        }
        var accountList = new List<AccountItemViewModel>();

        // Find matching accounts and their children
        foreach (var account in _accountList)
        {
            if (account.AccountNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                || account.AccountName.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                || (!string.IsNullOrEmpty(account.SiteCode) && account.SiteCode.Contains(value, StringComparison.InvariantCultureIgnoreCase)))
            {
                accountList.Add(account);
                AddChildAccounts(account, accountList);
            }
        }

        // Retrieve parent accounts
        foreach (var accountId in accountList.Select(x => x.ParentAccountId).Distinct().ToList())
        {
            var parentAccount = _accountList.FirstOrDefault(x => x.AccountId == accountId);
            while (parentAccount is not null)
            {
                // The Contains check prevents duplicates when several hits share ancestors; the
                // walk ends when no account has the current ParentAccountId, so it relies on the
                // parent chain having no cycle.
                if (!accountList.Contains(parentAccount))
                {
                    accountList.Add(parentAccount);
                }
                parentAccount = _accountList.FirstOrDefault(x => x.AccountId == parentAccount.ParentAccountId);
            }
        }
        var matchingAccounts = accountList.Distinct().OrderBy(acc => acc.AccountNumber);
        return await Task.FromResult(matchingAccounts.ToArray());
    }

    private void AddChildAccounts(AccountItemViewModel parentAccount, List<AccountItemViewModel> matchingAccounts)
    {
        // Find child accounts recursively
        foreach (var childAccount in _accountList.Where(x => x.ParentAccountId == parentAccount.AccountId).ToList().Where(childAccount => !matchingAccounts.Contains(childAccount)))
        {
            matchingAccounts.Add(childAccount);
            AddChildAccounts(childAccount, matchingAccounts);
        }
    }

    /// <summary>
    /// The null check comes after the confirmation, so without an org service the confirm still
    /// shows but nothing is deleted.
    /// </summary>
    async void OnAccountAccessDelete(int userAccountId)
    {
        if (await DialogService.ConfirmDelete())
        {
            try
            {
                if(_orgService == null)
                {
                    return;
                }
                _loading = true;
                StateHasChanged();
                // Deletes one grant by its UserAccountId, then reloads so the grid and
                // _selectedAccountNumbers match the server.
                await _orgService.Api.UserAccount[userAccountId].DeleteAsync();
                await FetchUserAccountList();
                _isSuccess = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                _errorMessage = "Error while deleting this account access for the selected user";
            }
            _loading = false;
            StateHasChanged();
            return;
        }
    }

    async void OnAccessDelete()
    {
        if (await DialogService.ConfirmDelete())
        {
            _loading = true;
            StateHasChanged();
            try
            {
                if(_orgService == null)
                {
                    return;
                }
                // Selection rows come from SetUserAccountList, so each carries the UserAccountId
                // of its grant.
                var userAccountIds = _selectedAccounts.Select(acc => acc.UserAccountId).ToList();
                await _orgService.Api.UserAccount.DeleteBulkAsync(userAccountIds);
                await FetchUserAccountList();
                // Cleared only after the delete and reload succeed; on failure the selection stays
                // for a retry.
                _selectedAccounts.Clear();
                _isSuccess = true;
            }
            catch (Exception)
            {                
                _errorMessage = "Error while deleting this user from the selected group";
            }
            _loading = false;
            StateHasChanged();
            return;
        }
    }

    /// <summary>
    /// Serves both as a grant grid row (UserAccountId, UserId, Account, customer code and name) and
    /// as a customer picker entry (CustomerId, code and name).
    /// </summary>
    public class CustomerAccountItem
    {
        public int CustomerId { get; set; }
        public int UserId { get; set; }
        public int UserAccountId { get; set; }
        /// <summary>
        /// Defaults to an empty instance, so Account.AccountNumber can be read on picker entries
        /// that never had an account set.
        /// </summary>
        public AccountItemViewModel Account { get; set; } = new();
        public string CustomerName { get; set; } = string.Empty;
        public string CustomerCode { get; set; } = string.Empty;
    }

}
