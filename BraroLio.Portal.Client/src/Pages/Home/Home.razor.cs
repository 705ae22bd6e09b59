/*
 * Renders an authorized home dashboard for an organisation, optionally focused on one customer and
 * account. The render tree is built by hand in this order: AuthorizeView, then AlsalioSecurePage,
 * then the page title, the container and the dashboard or an error alert. OnSecuredAsync receives
 * the OrgService and sets the shared state that rendering reads: the customer list, the access
 * flag, the alert text and the selected customer and account. The dashboard gets delegates for
 * searching, navigating, metrics and charts. Every delegate except the two searches calls
 * _orgService, so none of them may run before OnSecuredAsync has set it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.Dashboard;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Pages.Home
{
    /// <summary>
    /// The second route fills CustomerCode and AccountNumber. With the first route both stay empty,
    /// and OnSecuredAsync then grants access without any per-customer check.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Home")]
    [Route("/Org/{OrgCode}/Home/Customer/{CustomerCode}/Account/{AccountNumber}")]
    public class Home : ComponentBase
    {
        [Inject] private AlsalioPortalService AlsalioPortalService { get; set; } = null!;

        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        [Parameter]
        public string CustomerCode { get; set; } = string.Empty;

        [Parameter]
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until OnSecuredAsync runs, which is why the render check tests for null
        /// before calling Any.
        /// </summary>
        private UserDataDto.CustomerItem[] _customerList;

        /// <summary>
        /// Written only by GetAccountsForCustomer when the service returns at least one item. An
        /// empty result leaves whatever value was here before.
        /// </summary>
        private AccountItemViewModel[] _accountList;

        private string _alertMessage = string.Empty;

        private OrgService _orgService;

        private List<BreadcrumbItem> _breadCrumbs = new();

        /// <summary>
        /// Starts false. OnSecuredAsync sets it to true on the org-only route, or to the result of
        /// HasPermission on the customer route.
        /// </summary>
        private bool _hasAccess;
        /// <summary>
        /// Only meaningful after HasPermission has returned false. Before that it holds the enum
        /// default, CustomerAccessDenied.
        /// </summary>
        private DenialReason _denialReason;

        public enum DenialReason
        {
            CustomerAccessDenied,
            AccountAccessDenied
        }

        /// <summary>
        /// Starts as an empty object rather than null, so the dashboard always receives an instance
        /// when nothing matches.
        /// </summary>
        private UserDataDto.CustomerItem _selectedCustomer = new();

        private AccountItemViewModel _selectedAccount = new();

        [CascadingParameter]
        public ClientConfig ClientConfig { get; set; }


        /// <summary>
        /// Read on every render from the cascaded ClientConfig.
        /// </summary>
        protected string[] _colorArray => ClientConfig.ComponentColorPalette;

        /// <summary>
        /// Sequence numbers are fixed literals, which Blazor's diffing relies on. Numbers inside
        /// nested fragments belong to separate builders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // The authentication state is ignored. Any authorized user gets the secure page, and
            // the finer permission check is left to AlsalioSecurePage.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderSecurePage));
            builder.AddAttribute(39, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => signInBuilder =>
            {
                signInBuilder.OpenComponent<SignUpOrSignIn>(40);
                signInBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderSecurePage(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(2);
            builder.AddComponentParameter(3, "Org", OrgCode);
            builder.AddComponentParameter(4, "Resource", "/org/home");
            builder.AddComponentParameter(5, "Permission", Permission.Read);
            // AlsalioSecurePage calls back with the OrgService once the Read permission on
            // "/org/home" is met. All later data calls depend on _orgService being set there.
            builder.AddComponentParameter(6, "OnSecuredAsync", new Func<OrgService, Task>(OnSecuredAsync));
            // The page body is passed as child content, so it appears only where AlsalioSecurePage
            // renders its children.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderPageContent);
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(10, "Home page")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n            ");
            builder.OpenComponent<AlsalioContainer>(12);
            builder.AddComponentParameter(13, "Class", "pt-0");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderContainerContent);
            builder.CloseComponent();
        }

        private void RenderContainerContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioBreadCrumb>(15);
            builder.AddComponentParameter(16, "Breadcrumbs", _breadCrumbs);
            builder.CloseComponent();

            // The dashboard needs both granted access and at least one customer. Otherwise the
            // error alert shows _alertMessage instead.
            if (_hasAccess && _customerList != null && _customerList.Any())
            {
                builder.OpenComponent<CustomerDashboard1>(17);
                builder.AddComponentParameter(18, "CustomerList", _customerList);
                builder.AddComponentParameter(19, "AccountList", _accountList);
                builder.AddComponentParameter(20, "SelectedCustomer", _selectedCustomer);
                builder.AddComponentParameter(21, "SelectedAccount", _selectedAccount);
                // Each delegate below is invoked by the dashboard whenever it needs data. Apart
                // from the two searches, each one goes through _orgService.
                builder.AddComponentParameter(22, "OnSearchCustomer",
                    new Func<string, Task<IEnumerable<UserDataDto.CustomerItem>>>(SearchCustomer));
                builder.AddComponentParameter(23, "OnGetAccounts",
                    new Func<string, Task<AccountItemViewModel[]>>(GetAccountsForCustomer));
                builder.AddComponentParameter(24, "OnSearchAccount",
                    new Func<string, Task<IEnumerable<AccountItemViewModel>>>(SearchAccount));
                builder.AddComponentParameter(25, "OnViewAccountDetails", new Func<string, Task>(GoToAccountDetails));
                builder.AddComponentParameter(26, "AlertMessage", _alertMessage);
                builder.AddComponentParameter(27, "OnLoadMetricData",
                    new Func<string, Task<DashboardMetricData>>(LoadMetricData));
                builder.AddComponentParameter(28, "OnRrpRefresh",
                    new Func<Task<List<WholeSalePriceItemDto>?>>(RrpRefresh));
                builder.AddComponentParameter(29, "OnGetMonthlyConsumptions",
                    new Func<string, Task<MonthlyConsumptionsChartData>>(GetMonthlyConsumptions));
                builder.AddComponentParameter(30, "OnGetDailyConsumptions",
                    new Func<string, Task<DailyConsumptionChartData>>(GetDailyConsumptions));
                builder.AddComponentParameter(31, "OnGetMonthlyBilled",
                    new Func<string, Task<MonthlyBilledChartData>>(GetMonthlyBilled));
                builder.AddComponentParameter(32, "OnGetCostBreakdown",
                    new Func<string, Task<CostBreakdownChartData>>(GetCostBreakdown));
                builder.AddComponentParameter(33, "ShowChartToolbar", false);
                builder.AddComponentParameter(34, "ComponentColors", (object[])_colorArray);
                builder.CloseComponent();
                // Returning here keeps the alert from being rendered beneath the dashboard.
                return;
            }

            builder.OpenComponent<AlsalioAlert>(35);
            builder.AddComponentParameter(36, "Severity", Severity.Error);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(alertBuilder => alertBuilder.AddContent(38, _alertMessage)));
            builder.CloseComponent();
        }

        /// <summary>
        /// There are three branches. With no customers, access stays false and the generic message
        /// is set. With both route codes present, access is checked and a selection is resolved.
        /// Otherwise access is granted outright.
        /// </summary>
        private async Task OnSecuredAsync(OrgService orgService)
        {
            _orgService = orgService;
            _customerList = orgService.Customers.ToArray();

            if (_customerList.Length == 0)
            {
                // Passing false makes the message read "any customer data", whatever _denialReason
                // holds.
                SetAlertMessage(false);
            }
            else if (!string.IsNullOrEmpty(CustomerCode) && !string.IsNullOrEmpty(AccountNumber))
            {
                // Check user has access to the customer and/or account
                _hasAccess = HasPermission();

                if (!_hasAccess)
                {
                    // HasPermission has just set _denialReason, and SetAlertMessage uses it to
                    // name the customer or the account.
                    SetAlertMessage(true);
                }
                else
                {
                    // This lookup ignores case by lowering both sides. For example, route "abc"
                    // selects customer "ABC". HasPermission, by contrast, compares codes exactly.
                    _selectedCustomer = _customerList.FirstOrDefault(cust =>
                        cust.CustomerCode.ToLower() == CustomerCode.ToLower()) ??
                                        new UserDataDto.CustomerItem();

                    // When no customer matched, the fallback has an empty code, so accounts are
                    // not loaded and the selected account stays empty.
                    if (_selectedCustomer is not null && !string.IsNullOrEmpty(_selectedCustomer.CustomerCode))
                    {
                        // The return value is not used here. The call matters because it assigns
                        // _accountList as a side effect.
                        await GetAccountsForCustomer(CustomerCode);
                        if (_accountList?.Length > 0)
                        {
                            // Account numbers are compared exactly. With no match, an empty
                            // account is selected.
                            _selectedAccount = _accountList.FirstOrDefault(acc => acc.AccountNumber == AccountNumber)
                                               ?? new AccountItemViewModel();
                        }
                    }
                }
            }
            else
            {
                _hasAccess = true;
            }
        }

        /// <summary>
        /// Admins and owners pass at once. Other users need the customer, matched by exact code in
        /// UserDataDto.Customers, and then the account within it. For example, a known customer
        /// with an unknown account sets AccountAccessDenied and returns false.
        /// </summary>
        private bool HasPermission()
        {
            var userData = _orgService.UserDataDto;
            if (userData.IsAdmin || userData.IsOwner)
            {
                return true;
            }

            // A null Customers collection makes customer null, which leads to
            // CustomerAccessDenied.
            var customer = userData.Customers?.FirstOrDefault(customer => customer.CustomerCode == CustomerCode);
            if (customer is not null)
            {
                var account = customer.Accounts.FirstOrDefault(acc => acc.AccountNumber == AccountNumber);
                if (account is not null)
                {
                    return true;
                }
                _denialReason = DenialReason.AccountAccessDenied;
            }
            else
            {
                _denialReason = DenialReason.CustomerAccessDenied;
            }

            return false;
        }

        protected override async Task OnParametersSetAsync()
        {
            // Rebuilt on every parameter change, with a single "Home" entry pointing at the org's
            // Home URL. The true argument marks the item disabled.
            _breadCrumbs = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Home", AlsalioPortalService.Navigation().Manager.GetOrgUrl("/Home"), true)
            };
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Without noAccess the target is always "any customer data". With it, the reason picks the
        /// target. For example, AccountAccessDenied with AccountNumber "123" gives "account 123".
        /// </summary>
        private void SetAlertMessage(bool noAccess)
        {
            var denialTarget = "any customer data";
            if (noAccess)
            {
                denialTarget = _denialReason switch
                {
                    DenialReason.CustomerAccessDenied => $"customer {CustomerCode}",
                    DenialReason.AccountAccessDenied => $"account {AccountNumber}",
                    _ => "any customer data"
                };
            }

            _alertMessage =  $"We're sorry, but currently you don't have permission to view {denialTarget}. We apologize for any inconvenience this may have caused.If you require access, please feel free to contact our support team";
        }

        /// <summary>
        /// An empty query returns the whole customer list. Any other query keeps customers whose
        /// name contains it, ignoring case. Task.FromResult only wraps the already computed
        /// sequence.
        /// </summary>
        private async Task<IEnumerable<UserDataDto.CustomerItem>> SearchCustomer(string value)
        {
            if (string.IsNullOrEmpty(value))
                return _customerList;

            return await Task.FromResult(_customerList.Where(x =>
                x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// A match keeps its ancestors and all its descendants, and the result is emitted
        /// depth-first from each root. For example, with root P, child C named "North" and
        /// grandchild G, the query "north" yields P, C, G.
        /// </summary>
        private async Task<IEnumerable<AccountItemViewModel>> SearchAccount(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return _accountList;
            }

            // ToDictionary throws if two accounts share an AccountId.
            var accountDict = _accountList.ToDictionary(acc => acc.AccountId);
            // Indexing an ILookup with a key it lacks gives an empty sequence, so accounts without
            // children need no special case.
            var parentLookup = _accountList.Where(acc => acc.ParentAccountId.HasValue)
                .ToLookup(acc => acc.ParentAccountId);
            var matchingAccounts = new HashSet<AccountItemViewModel>();

            foreach (var account in _accountList)
            {
                // SiteCode is tested only when non-empty. Account number and name are always
                // searched.
                if (account.AccountNumber.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
                    account.AccountName.Contains(value, StringComparison.InvariantCultureIgnoreCase) ||
                    (!string.IsNullOrEmpty(account.SiteCode) &&
                     account.SiteCode.Contains(value, StringComparison.InvariantCultureIgnoreCase)))
                {
                    CollectAccountHierarchy(account, accountDict, parentLookup, matchingAccounts);
                }
            }

            var orderedAccounts = new List<AccountItemViewModel>();

            // Only accounts without a ParentAccountId start a walk. A matched account therefore
            // appears only if its parent chain reaches a root inside _accountList.
            foreach (var rootAccount in _accountList.Where(a => !a.ParentAccountId.HasValue))
            {
                AddAccountAndChildren(rootAccount, parentLookup, matchingAccounts, orderedAccounts);
            }

            return await Task.FromResult(orderedAccounts);
        }

        /// <summary>
        /// Climbs from the matched account through its parents, adding each one, then adds the
        /// whole subtree below the match.
        /// </summary>
        private void CollectAccountHierarchy(AccountItemViewModel account,
            Dictionary<int, AccountItemViewModel> accountDict,
            ILookup<int?, AccountItemViewModel> parentLookup, HashSet<AccountItemViewModel> matchingAccounts)
        {
            var current = account;
            // Stopping at an account already in the set avoids redoing an ancestor chain added by
            // an earlier match, and it also ends the climb if parent links loop.
            while (current != null && !matchingAccounts.Contains(current))
            {
                matchingAccounts.Add(current);
                if (current.ParentAccountId.HasValue &&
                    accountDict.TryGetValue(current.ParentAccountId.Value, out var parent))
                {
                    current = parent;
                }
                else
                {
                    current = null;
                }
            }

            // Add children of the matched account
            AddChildrenRecursive(account, parentLookup, matchingAccounts);
        }

        /// <summary>
        /// Depth-first. The membership check keeps a child from being added or descended into
        /// twice.
        /// </summary>
        private void AddChildrenRecursive(AccountItemViewModel account,
            ILookup<int?, AccountItemViewModel> parentLookup, HashSet<AccountItemViewModel> matchingAccounts)
        {
            foreach (var child in parentLookup[account.AccountId])
            {
                if (!matchingAccounts.Contains(child))
                {
                    matchingAccounts.Add(child);
                    AddChildrenRecursive(child, parentLookup, matchingAccounts);
                }
            }
        }

        /// <summary>
        /// Writes the output in pre-order, so each parent comes before its children. Skipping a
        /// non-member also skips its subtree. That is sound because every member's ancestors are
        /// members too.
        /// </summary>
        private void AddAccountAndChildren(AccountItemViewModel account,
            ILookup<int?, AccountItemViewModel> parentLookup, HashSet<AccountItemViewModel> matchingAccounts,
            List<AccountItemViewModel> orderedAccounts)
        {
            // orderedAccounts.Contains is a linear scan of the list built so far.
            if (!matchingAccounts.Contains(account) || orderedAccounts.Contains(account))
            {
                return;
            }

            orderedAccounts.Add(account);

            foreach (var child in parentLookup[account.AccountId])
            {
                AddAccountAndChildren(child, parentLookup, matchingAccounts, orderedAccounts);
            }
        }

        /// <summary>
        /// Fetches the customer's accounts and converts them into view models carrying tree levels.
        /// It then flattens them and sorts by Path, so each parent precedes its children. An empty
        /// result returns a fresh empty array.
        /// </summary>
        private async Task<AccountItemViewModel[]> GetAccountsForCustomer(string customerCode)
        {
            var customerAccounts =
                await _orgService.AccountsForCustomer(customerCode);

            if (customerAccounts.Items.Count > 0)
            {
                var accounts = customerAccounts.Items.ToAccountItemViewModelListWithLevel().ToAccountFlatList()
                    .OrderBy(a => a.Path);
                accounts.Where(x => x.NodeLevel == 1).ToList();

                _accountList = accounts?.ToArray() ?? new AccountItemViewModel[] { };
                return _accountList;
            }

            return new AccountItemViewModel[] { };
        }

        /// <summary>
        /// Blank numbers are ignored. Otherwise it navigates to the account's General page under
        /// the current org and completes synchronously.
        /// </summary>
        private Task GoToAccountDetails(string accountNumber)
        {
            if (string.IsNullOrWhiteSpace(accountNumber))
            {
                return Task.CompletedTask;
            }

            AlsalioPortalService.Navigation().Manager.NavigateToOrgPage($"Account/{accountNumber}/General");
            return Task.CompletedTask;
        }

        /// <summary>
        /// An empty account number returns a DashboardMetricData with default values and makes no
        /// API call.
        /// </summary>
        private async Task<DashboardMetricData> LoadMetricData(string accountNumber)
        {
            var dashboardMetric = new DashboardMetricData();
            if (!string.IsNullOrEmpty(accountNumber))
            {
                var result = await _orgService.Api.Account[accountNumber].GetAccountSummaryAsync();
                var lastAmount = result.LastAmount;
                var previousAmount = result.PreviousAmount;
                dashboardMetric.AccountBalance = result.AccountBalance;
                dashboardMetric.LatestBill = lastAmount;
                dashboardMetric.PreviousBill = previousAmount;
                dashboardMetric.EstimatedConsumption = result.EstimatedConsumption;
                dashboardMetric.DueDate = result.DueDate;
                dashboardMetric.PercentageDifference = CalculatePercentageDifference(lastAmount, previousAmount);
            }

            return dashboardMetric;
        }

        /// <summary>
        /// Gives the absolute percentage change, rounded to an int. For example, 120 against 100
        /// gives 20, and 80 against 100 also gives 20, so the direction is lost. A null latest bill
        /// gives null. A negative previous bill is divided by its magnitude, so 50 against -50
        /// gives 200.
        /// </summary>
        private int? CalculatePercentageDifference(decimal? latestBill, decimal? previousBill)
        {
            if (previousBill == null)
            {
                return null;
            }

            // return 100 if infinity changes happened. ex: previousBill = 0; latestBill = 10
            if (previousBill is 0)
            {
                return 100;
            }

            decimal? result = latestBill.HasValue
                ? Math.Abs(((latestBill.Value - previousBill.Value) / Math.Abs(previousBill.Value)) * 100)
                : null;

            // Convert.ToInt32 rounds halves to even, so 12.5 becomes 12. It throws
            // OverflowException beyond the int range.
            return result!=null ? Convert.ToInt32(result.Value) : null;
        }

        /// <summary>
        /// Returns the items of the wholesale price query, which the signature allows to be null.
        /// </summary>
        private async Task<List<WholeSalePriceItemDto>?> RrpRefresh()
        {
            var result = await _orgService.Api.WholeSalePrice.GetWholesalePricesAsync();
            return result.Items;
        }

        /// <summary>
        /// Each chart loader runs a named data query for the account with an empty parameter
        /// dictionary, then casts the untyped result. The cast throws InvalidCastException if the
        /// query returns another type.
        /// </summary>
        private async Task<MonthlyConsumptionsChartData> GetMonthlyConsumptions(string accountNumber)
        {
            return (MonthlyConsumptionsChartData)await _orgService.Api.Account[accountNumber].Data["MonthlyTotalsByTou"]
                .Execute(new Dictionary<string, string>());
        }

        /// <summary>
        /// Same pattern, using the daily query that also returns earlier years' totals.
        /// </summary>
        private async Task<DailyConsumptionChartData> GetDailyConsumptions(string accountNumber)
        {
            return (DailyConsumptionChartData)await _orgService.Api.Account[accountNumber]
                .Data["DailyTotalsByQualityWithLastYears"]
                .Execute(new Dictionary<string, string>());
        }

        private async Task<MonthlyBilledChartData> GetMonthlyBilled(string accountNumber)
        {
            return (MonthlyBilledChartData)await _orgService.Api.Account[accountNumber].Data["InvoiceHistory"]
                .Execute(new Dictionary<string, string>());
        }

        private async Task<CostBreakdownChartData> GetCostBreakdown(string accountNumber)
        {
            return (CostBreakdownChartData)await _orgService.Api.Account[accountNumber].Data["InvoiceBreakdown"]
                .Execute(new Dictionary<string, string>());
        }
    }
}
