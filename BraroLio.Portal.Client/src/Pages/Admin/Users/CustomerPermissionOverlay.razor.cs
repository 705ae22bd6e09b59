/*
 * Builds a dialog for linking customers and accounts to the user identified by UserId. The shared
 * org service arrives as a cascading task and is awaited once during initialisation. Choosing
 * customers rebuilds the pool of accounts the account picker can offer, and that picker searches
 * only within this pool. Saving sends the chosen customer codes and account numbers to the user's
 * API endpoint and closes the dialog on success.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Users;

[Authorize]
public partial class CustomerPermissionOverlay
{
    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }
    /// <summary>
    /// Stays null when no provider cascades down; OnSave then returns false and the customer fetch
    /// yields an empty list.
    /// </summary>
    private OrgService? _orgService;
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; } = default!;
    [Parameter]
    public required int UserId { get; set; }
    [Parameter]
    public List<string>? ExistingAccounts { get; set; }
    public List<UserDataDto.CustomerItem> _selectedCustomers { get; set; } = [];
    public List<AccountItemDto> _selectedAccounts { get; set; } = [];
    /// <summary>
    /// Holds the accounts of the currently selected customers; it is replaced on every customer
    /// change and is the only source for the account fetch.
    /// </summary>
    private List<AccountItemDto> QualifiedAccount { get; set; } = [];

    private AlsalioMultiSelectMat<UserDataDto.CustomerItem>? _customerMultiSelect;
    private AlsalioMultiSelectMat<AccountItemDto>? _accountMultiSelect;


    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (OrgServiceProvider == null)
        {
            return;
        }
        _orgService = await OrgServiceProvider;

    }

    /// <summary>
    /// Returns true only after the API call succeeds and the dialog closes; any exception is
    /// swallowed and returns false, leaving the dialog open.
    /// </summary>
    async Task<bool> OnSave()
    {

        if (_orgService is null)
        {
            return false;
        }
        try
        {
            List<string> customer = _selectedCustomers.Select(cus => cus.CustomerCode).ToList();
            List<string> account = _selectedAccounts.Select(acc => acc.AccountNumber).ToList();
            UserAssociateRecordsDto userAssociateRecordsDto = new()
            {
                Customers = customer,
                Accounts = account,
            };
            await _orgService.Api.User[UserId].CreateUserAccountsAsync(userAssociateRecordsDto);
            MudDialog.Close();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    Task<bool> OnCloseDialog()
    {
        MudDialog.Cancel();
        return Task.FromResult(true);
    }


    /// <summary>
    /// searchText and pageSize are ignored; every customer in the loaded user data is offered,
    /// keyed by id, with its code as secondary text.
    /// </summary>
    Task<List<AlsalioMultiSelectItem<UserDataDto.CustomerItem>>> OnFetchCustomerData(string searchText, int pageSize)
    {
        var customers = _orgService?.UserDataDto?.Customers?.Select(x => new AlsalioMultiSelectItem<UserDataDto.CustomerItem>
        {
            Key = x.CustomerId.ToString(),
            Item = x,
            Name = x.CustomerName,
            AdditionalData1 = x.CustomerCode
        }).ToList();
        return Task.FromResult(customers ?? new List<AlsalioMultiSelectItem<UserDataDto.CustomerItem>>());
    }

    Task OnCustomerChanged()
    {
        // The returned task is not awaited; this works because ChangeQualifiedAccountValue
        // finishes synchronously.
        ChangeQualifiedAccountValue(_selectedCustomers!);
        return Task.CompletedTask;
    }

    Task<List<AlsalioMultiSelectItem<AccountItemDto>>> OnFetchAccountData(string searchText, int pageSize)
    {
        // Accounts already in ExistingAccounts are skipped. The search is case-insensitive over
        // name, number and site code, so "ab" matches the name "Tab Ltd". Take runs after
        // filtering, giving up to pageSize matches.
        var AccountData = QualifiedAccount.Where(
            n => ExistingAccounts!.Contains(n.AccountNumber) == false &&
               ((String.IsNullOrWhiteSpace(searchText)) ||
                (n.AccountName.ToLower().Contains(searchText.ToLower())) ||
                (n.AccountNumber.ToLower().Contains(searchText.ToLower())) ||
                (n.SiteCode != null && n.SiteCode.ToLower().Contains(searchText.ToLower()))))
           .Take(pageSize).Select(n => new AlsalioMultiSelectItem<AccountItemDto>
           {
               Key = n.AccountNumber,
               Item = n,
               Name = n.AccountName!,
               AdditionalData1 = n.AccountNumber
           }).ToList();

        return Task.FromResult(AccountData);
    }

    Task ChangeQualifiedAccountValue(IEnumerable<UserDataDto.CustomerItem> values)
    {
        var selectedCustomer = values.Select(x => x.CustomerCode).ToList();
        // With no customers selected, no codes match and the pool becomes empty.
        var accounts = _orgService?.UserDataDto.Customers?.Where(x => selectedCustomer.Contains(x.CustomerCode))
            .SelectMany(x => x.Accounts);
        QualifiedAccount = accounts?.ToList() ?? [];
        return Task.CompletedTask;
    }
}
