/*
 * Backs a Blazor page that shows one account of an organisation, with an optional tab segment in
 * the route. OnParametersSet rebuilds the breadcrumbs, the tab base URL and the title, clears the
 * error and defaults the tab whenever route parameters are set. OnSecuredAccessAsync stores the
 * given OrgService, flags users with a single account, and fetches the account unless the one
 * already loaded matches the route. The label search, assign and remove methods all call through
 * that stored service, so they rely on OnSecuredAccessAsync having run first. After each add or
 * delete, the account data is reloaded so the shown labels follow the server.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Client.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.GeneralControls;
using System.Threading.Tasks;


namespace BraroLio.Portal.Client.Pages.Accounts
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Account/{AccountNumber}")]
    [Route("/Org/{OrgCode}/Account/{AccountNumber}/{TabName}")]
    public partial class Account
    {
        [Inject] private NavigationManager NavManager { get; set; } = default!;
        [Inject] public ISnackbar SnackBar { get; set; } = default!;

        [Parameter] public required string AccountNumber { get; set; } = string.Empty;
        [Parameter] public required string OrgCode { get; set; } = string.Empty;
        /// <summary>
        /// Optional last route segment; OnParametersSet fills in "General" when it is null or
        /// empty.
        /// </summary>
        [Parameter] public string TabName { get; set; } = default!;

        [CascadingParameter] public required MudTheme Theme { get; set; }

        private string _errorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Base path without the tab, e.g. OrgCode "X1" and AccountNumber "1001" give
        /// "/Org/X1/Account/1001".
        /// </summary>
        private string _tabPageUrl = string.Empty;
        private string _title = string.Empty;
        private string _accountName = string.Empty;
        private string _siteCode = string.Empty;

    
        AlsalioTabSet _tabRef { get; set; } = default!;
        private readonly AlsalioLabel accountLabelComponent = new AlsalioLabel();
        private List<BreadcrumbItem> Breadcrumbs { get; set; } = new List<BreadcrumbItem>();

        OrgService _orgService { get; set; } = default!;

        void OnSecuredAccess(OrgService orgService)
        {
            
        }
        /// <summary>
        /// Set to true only when there is exactly one customer and it has exactly one account;
        /// nothing here sets it back to false.
        /// </summary>
        bool _singleAccountAccess = false;
        AccountDetailViewModel _accountData = default!;
        private async Task OnSecuredAccessAsync(OrgService orgService)
        {
            _orgService = orgService;
            var customers = _orgService.UserDataDto.Customers;
            if (customers != null && customers.Count == 1)
            {
                if (customers[0].Accounts.Count == 1) _singleAccountAccess = true; 
            }


            // On the first call _accountData is null, so the ?. chain yields null, the comparison
            // is false and the fetch goes ahead.
            if (_accountData?.AccountNumber?.Equals(AccountNumber) == true)
            {
                return;
            }

            try
            {

                AccountDataDto accountData = await _orgService.Api.Account[AccountNumber].DataAsync();
                // A returned DTO with an empty AccountNumber counts as no access or a missing
                // account: the error text is set and the view model is left as it was.
                if (!string.IsNullOrEmpty(accountData.AccountNumber))
                {
                    _accountData = accountData.ToAccountDetailViewModel();
                    _accountName = _accountData?.AccountName;
                    _siteCode = _accountData?.SiteCode;
                    // Adds a trailing space and replaces the title set in OnParametersSet.
                    _title = "Account: " + AccountNumber + " ";
                    return;
                }
                _errorMessage = "We're sorry, but currently you don't have permission to view this account or account is not available. We apologize for any inconvenience this may have caused. If you require access, please feel free to contact our support team";
            }
            catch (Exception e)
            {
                // Any failure only sets the message; _accountData and the name fields keep their
                // earlier values.
                _errorMessage = "Error fetching account data. We apologize for any inconvenience this may have caused, please feel free to contact our support team";
                
            }
        }

        /// <summary>
        /// On failure it logs, shows an error snackbar and returns an empty DTO, so callers always
        /// get an object to map rather than an exception.
        /// </summary>
        private async Task<AccountDataDto> LoadAccountDataAsync() 
        {
            try
            {
                return await _orgService.Api.Account[AccountNumber].DataAsync();

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                SnackBar.ShowSnackBar("Failed to Fetch account Details", Severity.Error);
            }
            return new AccountDataDto();
        }

        /// <summary>
        /// Runs each time parameters are set, so a stale error from an earlier account is cleared
        /// before the new one loads.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            Breadcrumbs = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home")),
                new BreadcrumbItem("Accounts", NavManager.GetOrgUrl("/Accounts")),
                new BreadcrumbItem("Account details", NavManager.GetOrgUrl("/Accounts/Account/" + AccountNumber), disabled: true),
            };

            _tabPageUrl = "/Org/" + OrgCode + "/Account/" + AccountNumber;
            _title = "Account: " + AccountNumber;
            _errorMessage = String.Empty;
            if (String.IsNullOrEmpty(TabName))
            {
                TabName = "General";
            }
        }

        /// <summary>
        /// Searches labels of the "Account" kind and wraps each one as a valid multi-select item
        /// named by its LabelName. It returns an empty list when the result or its Items is null or
        /// empty. The list call comes before the try, so only the mapping step is guarded.
        /// </summary>
        public async Task<List<AlsalioMultiSelectItem<LabelItemDto>>> FetchLabelData(string searchText, int pageSize)
        {
            var accountLabels = await _orgService.Api.Label["Account"].ListAsync(new LabelQueryDto
            {
                Search = searchText,
                PageSize = pageSize
            });
            try
            {
                if (accountLabels != null && accountLabels.Items != null && accountLabels.Items.Count > 0)
                {

                    return accountLabels.Items.Select(label => new AlsalioMultiSelectItem<LabelItemDto>
                    {
                        IsValid = true,
                        Item = label,
                        Name = label.LabelName
                    }).ToList();

                }
            }
            catch (Exception e)
            {
            }
            return new List<AlsalioMultiSelectItem<LabelItemDto>>();
        }
        private async Task<bool> AssignLabelToAccount(LabelItemDto labelItemDto)
        {
            try
            {
                // Add first, then reload, so the rebuilt view model includes the new label.
                await _orgService.Api.Account[AccountNumber].AddLabel(labelItemDto);
                var accountData = await LoadAccountDataAsync();
                _accountData = accountData.ToAccountDetailViewModel();
                SnackBar.ShowSnackBar("Label Assigned Successfully", Severity.Success);
                return true;
            }
            catch (Exception e)
            {
                // Chooses the message by the exception text: text containing "Validation failed"
                // gets the formatting hint, and anything else gets the generic message.
                SnackBar.ShowSnackBar(e.Message.Contains("Validation failed") ? "Please Remove Brackets, Parentheses, Punctuation, and Any Extra Spaces at the Start or End." : "Failed to assign the label to the site", Severity.Error);
                return false;
            }
        }

        /// <summary>
        /// Finds the first label whose name matches exactly; if none matches, or there are no
        /// labels, nothing happens.
        /// </summary>
        private async Task OnCloseLabel(string labelName) 
        {
            var label = _accountData?.Labels?.FirstOrDefault(label => label.LabelName == labelName);
            if (label is not null)
            {
               await RemoveLabelFromAccount(label); 
            }
        }

        private async Task<bool> RemoveLabelFromAccount(LabelItemDto labelItemDto) 
        {
            try
            {
                // The label is deleted by name only, so the rest of the DTO is not used here.
                await _orgService.Api.Account[AccountNumber].DeleteLabel(labelItemDto.LabelName);
                var accountData = await LoadAccountDataAsync();
                _accountData = accountData.ToAccountDetailViewModel();
                SnackBar.ShowSnackBar("Label Deleted Successfully", Severity.Success);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                SnackBar.ShowSnackBar( "Failed to remove the label from the site", Severity.Error);
                return false;
            }
        }
        /// <summary>
        /// Returns false after a snackbar when the service, label or account number is missing, or
        /// when the label name is empty. Otherwise isAdd picks the path: true calls
        /// AssignLabelToAccount, and false calls RemoveLabelFromAccount. The boolean result is
        /// passed back to the caller.
        /// </summary>
        private async Task<bool> OnLabelChange(LabelItemDto label, bool isAdd)
        {
            if (_orgService is null || label is null || AccountNumber is null)
            {
                SnackBar.ShowSnackBar("Something went wrong!!", Severity.Error);
                return false;
            }

            if (string.IsNullOrEmpty(label.LabelName))
            {
                SnackBar.ShowSnackBar("Label Name can not be empty.Please contact support", Severity.Error);
                return false;
            }

            if (isAdd)
            {
                return await AssignLabelToAccount(label);
            }
            else
            {
                return await RemoveLabelFromAccount(label);
            }
        }
    }
}
