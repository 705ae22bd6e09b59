/*
 * Lists an organisation's accounts in a data grid and lets the user filter them, load further
 * pages, and add or remove labels on selected rows. The markup is built by hand from
 * BuildRenderTree down. An inner AlsalioSecurePage calls OnSecuredAsync, which stores the
 * OrgService, loads the account labels and checks label permission. OnAfterRenderAsync performs
 * the first account fetch. After that, filter edits are only staged until "Search accounts" is
 * clicked, and "Load more" appends the next page. Label changes go to the portal service first and
 * then patch the in-memory rows, so the grid updates without a refetch.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Label;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Accounts;

/// <summary>
/// Only authorised users reach this page. It renders inside MainLayout, and its route supplies
/// OrgCode, which every API path and link below uses.
/// </summary>
[Authorize]
[Layout(typeof(MainLayout))]
[Route("/Org/{OrgCode}/Accounts")]
public class Accounts : MenuPageComponentBase
{
    /// <summary>
    /// SVG inner markup passed as the MudIcon Icon in the toolbar when no rows are selected.
    /// </summary>
    private const string AccountIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M12,6c1.93,0,3.5,1.57,3.5,3.5 c0,1.930-1.57,3.5-3.5,3.5s-3.5-1.57-3.5-3.5C8.5,7.57,10.07,6,12,6z M19,19H5v-0.23c0-0.62,0.28-1.2,0.76-1.58 C7.47,15.82,9.64,15,12,15s4.53,0.82,6.24,2.19c0.48,0.38,0.76,0.97,0.76,1.58V19z\"/></g>";
    /// <summary>
    /// SVG markup used as the end icon of the "Label" menu button in BuildLabelMenu.
    /// </summary>
    private const string ExpandIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";
    /// <summary>
    /// SVG markup for the dot beside each label option, tinted with that label's colour in
    /// BuildLabelOption.
    /// </summary>
    private const string CircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2z\"/>";
    /// <summary>
    /// SVG markup for the hover activator that opens the overflow menu in BuildLabelsCell.
    /// </summary>
    private const string MoreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm12 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm-6 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";
    /// <summary>
    /// Raw markup that BuildAccountsPanel shows in place of the toolbar and grid while _isFirstLoad
    /// is true.
    /// </summary>
    private const string FirstLoadAnimation = "<div style=\"width: 100%\"><dotlottie-player src=\"https://lottie.host/009910a7-88f6-4a5f-aedb-b98bc8df970b/2DKk4oM87K.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 700px; height: 700px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>";

    [Parameter]
    [SupplyParameterFromQuery(Name = "Labels")]
    public string[]? Labels { get; set; }
    /// <summary>
    /// Set by OnSecuredAsync, or awaited from OrgServiceProvider in OnAfterRenderAsync if the
    /// callback has not fired yet. While it is null, GetAccountItems returns an empty list instead
    /// of calling the API.
    /// </summary>
    private OrgService? _orgService;
    private AlsalioFilterGroup? _alsalioFilterGroupRef;
    /// <summary>
    /// Paging state copied from the last account response. _currentPage is the base for the next
    /// "Load more" request, and _showLoadMore is true whenever it differs from _totalPage.
    /// </summary>
    private int _totalPage;
    private int _currentPage;
    private bool _showLoadMore;
      /// <summary>
      /// Set together with HasError by DisplayError when a lookup or load-more request throws.
      /// </summary>
      private string ErrorMessage { get; set; } = string.Empty;
    private bool HasError { get; set; }

    /// <summary>
    /// Drives the indeterminate progress bar in BuildAccountsPanel. It is set to true before each
    /// fetch and back to false after it, even when the fetch fails.
    /// </summary>
    private bool _loading;

    private List<BreadcrumbItem> Breadcrumbs { get; set; } = [];

    /// <summary>
    /// Rows bound to the grid. A lookup replaces the list, "Load more" appends to it, and
    /// UpdateItemsLabel edits the label lists of its rows in place.
    /// </summary>
    private List<AccountViewModel> _accountItems = [];
    /// <summary>
    /// Account labels loaded once in OnSecuredAsync. They feed the label menu and supply the colour
    /// and description when UpdateItemsLabel adds a label to a row.
    /// </summary>
    private List<LabelViewModel> _labels = [];
    /// <summary>
    /// Current grid selection, cleared after every full fetch. When it is non-empty, the toolbar
    /// shows "N Selected" and the label menu instead of the total and "Load more".
    /// </summary>
    private List<AccountViewModel> _accountSelected = [];
    /// <summary>
    /// Cleared at the end of the first GetAccountItems call that does not throw. Until then, only
    /// the first-load animation is rendered below the filters.
    /// </summary>
    private bool _isFirstLoad = true;
    /// <summary>
    /// Starts as a placeholder instance, and the reference capture in BuildAccountsPanel replaces
    /// it once the grid renders. OnResetClick can therefore reach the placeholder if a fetch
    /// finishes before the grid exists.
    /// </summary>
    private AlsalioDataGrid<AccountViewModel> _alsalioDataGrid = new AlsalioDataGrid<AccountViewModel>();
    /// <summary>
    /// Guards the one-time setup in OnSecuredAsync so labels are fetched only on the first call.
    /// </summary>
    private bool _haveAccess;
    /// <summary>
    /// Culture used with the "c" format, so the Account Balance column shows amounts as currency in
    /// this culture.
    /// </summary>
    private CultureInfo _cultureInfo = new CultureInfo("en-AU");
    /// <summary>
    /// Result of the read check on "/org/label"; BuildTitleActions renders nothing while it is
    /// false.
    /// </summary>
    private bool _canManageLabel;

    /// <summary>
    /// Set after the automatic first fetch. Without it, a result with zero accounts would leave
    /// _accountItems empty and trigger another fetch after every render.
    /// </summary>
    private bool _fetchedData;
    /// <summary>
    /// The query actually sent to the API. It starts at page 1 with Options.MaxPageSize, and
    /// PageNum is rewritten before each fetch.
    /// </summary>
    private AccountQueryDto _accountQuery = new()
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize
    };
    /// <summary>
    /// Latest filter values, applied only when OnLookupAccounts runs. While it is still null, a
    /// lookup reuses the current _accountQuery.
    /// </summary>
    private AccountQueryDto? _stagedQuery;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    /// <summary>
    /// Handler passed to the inner AlsalioSecurePage. Only the first call stores the service, loads
    /// labels and fills the static _labelString used by the Labels filter autocomplete. The label
    /// permission is re-checked on every call.
    /// </summary>
    private async Task OnSecuredAsync(OrgService orgService)
    {
        Console.WriteLine("OnSecuredAsync");
        if (!_haveAccess)
        {
            _orgService = orgService;

            _labels = await GetLabels();
            _labelString = _labels.Select(label=>label.LabelName).ToArray();
            
            
            _haveAccess = true;
        }


        if (_orgService == null)
            return;
        // Read access to "/org/label" is what shows the "Manage Labels" button.
        _canManageLabel = await _orgService.AllowedAccess("/org/label", Permission.Read);
    }

    /// <summary>
    /// Runs after every render, but fetches only while no rows are loaded and no automatic fetch
    /// has happened yet. Exceptions from GetAccountItems are not caught here. StateHasChanged is
    /// needed because state changed in an after-render callback does not re-render on its own.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_accountItems.Count == 0 && _fetchedData == false)
        {
            if (_orgService == null)
            {
                _orgService =  await OrgServiceProvider;
            }
            _loading = true;
            _accountQuery.PageNum = 1;
            _accountItems = await GetAccountItems();
            _loading = false;
            // A fresh result set makes any earlier selection meaningless, so both the selection
            // list and the grid's own selection state are reset.
            _accountSelected.Clear();
            _alsalioDataGrid.OnResetClick();
            _fetchedData = true;
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Only stages the filter values; no request is made until the user clicks "Search accounts".
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _stagedQuery = ToAccountQueryDto(values);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Builds a new page-1 query from the filter values, keyed by the filter labels declared in
    /// FilterItems. The dictionary indexer throws KeyNotFoundException for a missing key, so all
    /// five keys must be present. A null value leaves that DTO property at its default.
    /// </summary>
    private AccountQueryDto ToAccountQueryDto(Dictionary<string, string> filterItems)
    {
        var accountQueryDto = new AccountQueryDto()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
        };

        var search = filterItems["Search"];
        if (search is not null)
        {
            accountQueryDto.Search = search;
        }
        
        var accountStatus = filterItems["Account Status"];
        if (accountStatus is not null)
        {
            accountQueryDto.AccountStatus = accountStatus;
        }
        
        var accountBalance = filterItems["Account Balance"];
        if (accountBalance is not null)
        {
            // Maps display text to the enum: "Debit balance" gives Positive, "Credit balance"
            // gives Negative, and "Zero balance" gives Zero. Any other text keeps whatever Balance
            // the new DTO already had.
            accountQueryDto.Balance = accountBalance switch
            {
                "Zero balance" => AccountBalance.Zero,
                "Debit balance" => AccountBalance.Positive,
                "Credit balance" => AccountBalance.Negative,
                _ => accountQueryDto.Balance
            };
        }
        
        var suburb = filterItems["Suburb"];
        if (suburb is not null)
        {
            accountQueryDto.Suburb = suburb;
        }
        
        var labels = filterItems["Labels"];
        if (labels is not null)
        {
            // The filter yields a single label name, which is wrapped in a one-element array; for
            // example "VIP" becomes ["VIP"].
            accountQueryDto.Labels = [labels];
        }
        return accountQueryDto;
    }
    
    /// <summary>
    /// Click handler for "Search accounts", declared async void so it fits the Action callback. It
    /// adopts the staged filters, restarts at page 1 and replaces the rows. For example, after
    /// loading pages 1 to 3, a search shows only page 1 of the new query. On failure the old rows
    /// stay and the message goes to DisplayError.
    /// </summary>
    private async void OnLookupAccounts()
    {
        _loading = true;
        _accountQuery = _stagedQuery ?? _accountQuery;
        _accountQuery.PageNum = 1;
        try
        {
            _accountItems = await GetAccountItems();
            _accountSelected.Clear();
            _alsalioDataGrid.OnResetClick();
        }
        catch (Exception e)
        {
            DisplayError(e.Message);
        }
        _loading = false;
        // The explicit re-render is needed because async void returns at the first await. The
        // event callback's automatic render has already happened before the results arrive.
        StateHasChanged();
    }
    
    /// <summary>
    /// Requests the page after the last one received and appends its rows. For example, after page
    /// 2 of 5 it asks for page 3, and GetAccountItems then sets _currentPage to 3. It reuses
    /// _accountQuery rather than _stagedQuery, so filter edits made since the last search do not
    /// affect appended pages.
    /// </summary>
    private async void OnLoadMoreAccounts()
    {
        _loading = true;
        _accountQuery.PageNum = _currentPage + 1;
        try
        {
            var accountItems = await GetAccountItems();
            _accountItems = _accountItems.Concat(accountItems).ToList();
        }
        catch (Exception e)
        {
            DisplayError(e.Message);
        }
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Lists the labels defined for the "Account" entity type and maps each one to a
    /// LabelViewModel, with LabelColor carried into Colour.
    /// </summary>
    private async Task<List<LabelViewModel>> GetLabels()
    {
        var labelItemDto = await _orgService.Api.Label["Account"].ListAsync();

        return labelItemDto.Items.Select(item => new LabelViewModel()
        {
            Colour = item.LabelColor,
            LabelName = item.LabelName,
            LabelDescription = item.LabelDescription
        }).ToList();
    }
    
    /// <summary>
    /// Fetches one page for _accountQuery and, as a side effect, updates the paging fields. For
    /// example, TotalPages 3 with PageNum 3 sets _showLoadMore to false. A TotalCount of 0 returns
    /// an empty list without reading Items. Errors are logged and rethrown so each caller decides
    /// how to report them.
    /// </summary>
    private async Task<List<AccountViewModel>> GetAccountItems()
    {
        try
        {
            var accountItems = new List<AccountViewModel>();
            if(_orgService != null)
            {
                var result = await _orgService.Api.Account.ListAsync(_accountQuery);
                _totalPage = result.TotalPages;
                _currentPage = result.PageNum;
                _showLoadMore = (_totalPage != _currentPage);
                if(result.TotalCount != 0)
                    accountItems = result.Items.Select(r => r.ToAccountViewModel()).ToList();
            }

            _isFirstLoad = false;
            return accountItems;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            throw;
        }
    }
    
    /// <summary>
    /// Navigates to the label management page for accounts in the current organisation.
    /// </summary>
    private async Task GoToLabels()
    {
        NavManager?.NavigateTo($"/Org/{OrgCode}/Labels/Account");
        await Task.CompletedTask;
    }
    
    
    /// <summary>
    /// Static because SearchLabel, which reads it, is referenced from the FilterItems initializer,
    /// and initializers cannot use instance members. It is therefore shared by all instances of the
    /// page and holds the names from whichever instance last loaded labels.
    /// </summary>
    private static string[] _labelString = [];
    
    /// <summary>
    /// Grid selection callback; keeps a snapshot list that the toolbar and the label Add/Remove
    /// buttons read.
    /// </summary>
    private void OnSelectedItemsChanged(IEnumerable<AccountViewModel> items)
    {
        _accountSelected = items.ToList();
    }

    private string GetSiteUrl(AccountViewModel accountViewModel)
    {
        return $"/Org/{OrgCode}/Site/{accountViewModel.SiteCode}";
    }

    /// <summary>
    /// Link for the Account Number column; for account "A1" it yields
    /// /Org/{OrgCode}/Account/A1/General.
    /// </summary>
    private string GetAccountUrl(AccountViewModel accountViewModel)
    {
        return $"/Org/{OrgCode}/Account/{accountViewModel.AccountNumber}/General";
    }
   

    /// <summary>
    /// Autocomplete source for the Labels filter. An empty input returns every name; otherwise it
    /// matches case-insensitive substrings, so "vip" matches "VIP Customer".
    /// </summary>
    private static async Task<IEnumerable<string>> SearchLabel(string value)
    {
        await Task.Delay(5);
        
        // if text is null or empty, show complete list
        if (string.IsNullOrEmpty(value))
        {
            return _labelString;
        }

        return _labelString.Where(x => x.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }
    
    private void DisplayError(string message)
    {
        HasError = true;
        ErrorMessage = message;
    }

    /// <summary>
    /// Called from a label option's "Add" button with the account numbers selected at click time.
    /// It calls the API first, so the rows are patched only if the call succeeds. Failures are only
    /// written to the console, and nothing runs when OrgCode is null.
    /// </summary>
    private async void AddLabelToAccounts(string labelName, string[] accounts)
    {
        try
        {
            if (accounts is { Length: >= 0 } && OrgCode != null)
            {
                Console.WriteLine(labelName);
                await PortalService?.Org[OrgCode].Label["Account"][labelName].AddLabelToEntities(accounts)!;
                UpdateItemsLabel(labelName, accounts, LabelActionType.Add);
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
  
    
    /// <summary>
    /// Mirror of AddLabelToAccounts for removal. The API call must succeed before the local rows
    /// drop the label, and errors are only logged.
    /// </summary>
    private async void RemoveLabelFromAccounts(string labelName, string[] accounts)
    {
        try
        {
            if (accounts is { Length: >= 0 } && OrgCode != null)
            {
                Console.WriteLine(labelName);
                await PortalService?.Org[OrgCode].Label["Account"][labelName].RemoveLabelFromEntities(accounts)!;
                UpdateItemsLabel(labelName, accounts, LabelActionType.Remove);
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }


    /// <summary>
    /// Patches the loaded rows to match a label change already made on the server, so no refetch is
    /// needed. Each account number should be in _accountItems, and for Add the label name should be
    /// in _labels, since their entries are dereferenced directly. Remove deletes every entry with
    /// that name from a row.
    /// </summary>
    private void UpdateItemsLabel(string labelName, string[] accounts, LabelActionType action)
    {
        foreach (var accountNumber in accounts)
        {
            var accountItem = _accountItems.FirstOrDefault(item => item.AccountNumber == accountNumber);
            var label = _labels.FirstOrDefault(label => label.LabelName == labelName);
            if (action == LabelActionType.Remove)
            {
                accountItem.Labels.RemoveAll(label => label.LabelName == labelName);
            }
            else if (action == LabelActionType.Add)
            {
                accountItem.Labels.Add(new LabelItemDto()
                {
                    LabelEntityTypeName = "Account",
                    LabelName = label.LabelName,
                    LabelDescription = label.LabelDescription,
                    LabelColor = label.Colour,
                });
            }
        }

        // Needed because the caller is async void: the button's automatic re-render has already
        // run before the API call finished.
        StateHasChanged();
    }

    /// <summary>
    /// Outer secure wrapper requiring Read on "/org/account" for this organisation. Everything else
    /// is produced by BuildContainer as its child content. The sequence numbers are fixed literals
    /// so the renderer can diff each position between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Permission", Permission.Read);
        builder.AddComponentParameter(3, "Resource", "/org/account");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildContainer);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the breadcrumb, then a second secure page for the same resource that also supplies
    /// OnSecuredAsync. Page content is built only as that inner page's child, so the service and
    /// labels are set up through it.
    /// </summary>
    private void BuildContainer(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioContainer>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<AlsalioBreadCrumbAuto>(7);
            containerBuilder.CloseComponent();

            containerBuilder.OpenComponent<AlsalioSecurePage>(9);
            containerBuilder.AddComponentParameter(10, "Org", OrgCode);
            containerBuilder.AddComponentParameter(11, "Resource", "/org/account");
            containerBuilder.AddComponentParameter(12, "Permission", Permission.Read);
            containerBuilder.AddComponentParameter(13, "OnSecuredAsync", new Func<OrgService, Task>(OnSecuredAsync));
            containerBuilder.AddAttribute(14, "ChildContent", (RenderFragment)BuildPageContent);
            containerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Page title with optional right-hand actions, followed by a padded paper that holds the
    /// filters and results.
    /// </summary>
    private void BuildPageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioPageTitle>(15);
        builder.AddComponentParameter(16, "Title", "Accounts");
        builder.AddAttribute(17, "TitleRightContent", (RenderFragment)BuildTitleActions);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(25);
        builder.AddComponentParameter(26, "Style", "padding: 20px; margin-top: 20px;");
        builder.AddAttribute(27, "ChildContent", (RenderFragment)BuildAccountsPanel);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds the "Manage Labels" button only when OnSecuredAsync has found read access to labels.
    /// </summary>
    private void BuildTitleActions(RenderTreeBuilder builder)
    {
        if (!_canManageLabel)
            return;

        builder.OpenComponent<MudButton>(18);
        builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(GoToLabels)));
        builder.AddComponentParameter(20, "Color", Color.Primary);
        builder.AddComponentParameter(21, "Variant", Variant.Text);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(23, "Manage Labels")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Filter group, then a fixed 4px strip that holds the progress bar only while loading. After
    /// that comes either the first-load animation or the toolbar and grid.
    /// </summary>
    private void BuildAccountsPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioFilterGroup>(28);
        builder.AddComponentParameter(29, "FilterValuesChanged", new Func<Dictionary<string, string>, Task>(FilterValuesChanged));
        builder.AddComponentParameter(30, "FilterItems", FilterItems);
        builder.AddComponentParameter(31, "ClearGridStyle", "margin-top:32px; margin-left:10px");
        builder.AddAttribute(32, "AlsalioGridFilterGroupActionsTemplate", (RenderFragment)BuildFilterActions);
        // Captures the rendered filter group instance each time it renders.
        builder.AddComponentReferenceCapture(43, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
        builder.CloseComponent();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "style", "height: 4px");
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(47);
            builder.AddComponentParameter(48, "Color", Color.Primary);
            builder.AddComponentParameter(49, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Returning here means the grid is not rendered yet, so its reference capture has not
        // replaced the placeholder _alsalioDataGrid.
        if (_isFirstLoad)
        {
            builder.AddMarkupContent(50, FirstLoadAnimation);
            return;
        }

        builder.OpenComponent<MudPaper>(51);
        builder.AddComponentParameter(52, "Style", "margin-bottom: 5px;");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)BuildToolBar);
        builder.CloseComponent();

        builder.OpenComponent<AlsalioDataGrid<AccountViewModel>>(154);
        builder.AddComponentParameter(155, "Items", _accountItems);
        builder.AddComponentParameter(156, "OnSelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<AccountViewModel>>(this, new Action<IEnumerable<AccountViewModel>>(OnSelectedItemsChanged)));
        builder.AddAttribute(157, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildColumns);
        // Replaces the placeholder instance, so later OnResetClick calls reach the rendered grid.
        builder.AddComponentReferenceCapture(236, value => _alsalioDataGrid = (AlsalioDataGrid<AccountViewModel>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Action slot of the filter group with the "Search accounts" button, the only control that
    /// applies staged filters.
    /// </summary>
    private void BuildFilterActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(33);
        builder.AddComponentParameter(34, "Elevation", 0);
        builder.AddComponentParameter(35, "Style", "margin:24px 0; padding: 12px 0 0 0 ");
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudButton>(37);
            paperBuilder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnLookupAccounts)));
            paperBuilder.AddComponentParameter(39, "Variant", Variant.Filled);
            paperBuilder.AddComponentParameter(40, "Color", Color.Primary);
            paperBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(42, "Search accounts")));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Dense grey toolbar above the grid whose content depends on the current selection.
    /// </summary>
    private void BuildToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudToolBar>(54);
        builder.AddComponentParameter(55, "Dense", true);
        builder.AddComponentParameter(56, "Style", "padding:0 5px; background-color: var(--mud-palette-background-grey)");
        builder.AddAttribute(57, "ChildContent", (RenderFragment)BuildToolBarContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// With a selection it shows "N Selected" and the label menu. Without one it shows the icon,
    /// the loaded row count and, when more pages remain, a "Load more" link.
    /// </summary>
    private void BuildToolBarContent(RenderTreeBuilder builder)
    {
        if (_accountSelected.Count != 0)
        {
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "style", "padding: 14px; display: flex");
            builder.OpenComponent<AlsalioText>(60);
            builder.AddComponentParameter(61, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(62, "Style", "margin-top: 2px");
            builder.AddComponentParameter(63, "FontWeight", TextFontWeight.Medium);
            builder.AddAttribute(64, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(65, _accountSelected.Count);
                textBuilder.AddContent(66, " Selected");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "style", "padding: 14px; display: flex");
            builder.OpenComponent<MudIcon>(69);
            builder.AddComponentParameter(70, "Size", Size.Small);
            builder.AddComponentParameter(71, "Style", "margin:4px 10px 0 0");
            builder.AddComponentParameter(72, "Icon", AccountIcon);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioText>(74);
            builder.AddComponentParameter(75, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(76, "Style", "margin-top: 2px");
            builder.AddComponentParameter(77, "FontWeight", TextFontWeight.Medium);
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(textBuilder =>
            {
                // This is the number of rows loaded so far, not the server's TotalCount. After one
                // page it equals at most Options.MaxPageSize.
                textBuilder.AddContent(79, _accountItems.Count);
                textBuilder.AddContent(80, " Accounts");
            }));
            builder.CloseComponent();

            if (_showLoadMore)
            {
                builder.OpenComponent<MudLink>(81);
                builder.AddComponentParameter(82, "Style", "margin: 2px 0 0 10px");
                builder.AddComponentParameter(83, "Color", Color.Primary);
                builder.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnLoadMoreAccounts)));
                builder.AddAttribute(85, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(86, "Load more")));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.OpenComponent<MudSpacer>(87);
        builder.CloseComponent();

        if (_accountSelected.Count != 0)
        {
            // Requires Write on "/org/account"; the empty NotPermitted fragment means users
            // without it see no label menu at all.
            builder.OpenComponent<AlsalioSecureComponent>(88);
            builder.AddComponentParameter(89, "Resource", "/org/account");
            builder.AddComponentParameter(90, "Permission", Permission.Write);
            builder.AddAttribute(91, "NotPermitted", (RenderFragment)(_ => { }));
            builder.AddAttribute(92, "ChildContent", (RenderFragment)BuildLabelMenu);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Dropdown listing every loaded label, searchable by LabelName and without pagination. Each
    /// label is rendered through BuildLabelOption.
    /// </summary>
    private void BuildLabelMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(93);
        builder.AddComponentParameter(94, "Label", "Label");
        builder.AddComponentParameter(95, "AnchorOrigin", Origin.BottomRight);
        builder.AddComponentParameter(96, "TransformOrigin", Origin.TopRight);
        builder.AddComponentParameter(97, "Color", Color.Inherit);
        builder.AddComponentParameter(98, "Class", "ps-2 app-bar-menu-login-name py-0");
        builder.AddComponentParameter(99, "EndIcon", ExpandIcon);
        builder.AddAttribute(100, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            menuBuilder.OpenElement(101, "div");
            menuBuilder.AddAttribute(102, "style", "width: 300px");
            menuBuilder.OpenComponent<AlsalioFilterList<LabelViewModel>>(103);
            menuBuilder.AddComponentParameter(104, "MaxHeight", "340px");
            menuBuilder.AddComponentParameter(105, "UsePagination", false);
            menuBuilder.AddComponentParameter(106, "ItemsPerPage", 6);
            menuBuilder.AddComponentParameter(107, "Items", _labels);
            menuBuilder.AddComponentParameter(108, "SearchFields", new List<string> { "LabelName" });
            menuBuilder.AddAttribute(109, "ItemTemplate", (RenderFragment<LabelViewModel>)BuildLabelOption);
            menuBuilder.CloseComponent();
            menuBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Card for one label showing its colour dot, name and description, plus Add and Remove
    /// buttons. Each button reads _accountSelected when clicked, not when the card was built, so
    /// later selection changes are honoured.
    /// </summary>
    private RenderFragment BuildLabelOption(LabelViewModel label) => builder =>
    {
        builder.OpenComponent<MudPaper>(110);
        builder.AddComponentParameter(111, "Elevation", 25);
        builder.AddComponentParameter(112, "Style", "margin: 5px; padding: 5px;");
        builder.AddAttribute(113, "ChildContent", (RenderFragment)(optionBuilder =>
        {
            optionBuilder.OpenComponent<MudPaper>(114);
            optionBuilder.AddComponentParameter(115, "Elevation", 0);
            optionBuilder.AddComponentParameter(116, "Style", "display: flex");
            optionBuilder.AddAttribute(117, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<MudIcon>(118);
                headerBuilder.AddComponentParameter(119, "Size", Size.Small);
                headerBuilder.AddComponentParameter(120, "Style", $"color:{label.Colour};margin:1px 8px 0 0");
                headerBuilder.AddComponentParameter(121, "Icon", CircleIcon);
                headerBuilder.CloseComponent();

                headerBuilder.OpenElement(123, "div");
                headerBuilder.OpenComponent<AlsalioText>(124);
                headerBuilder.AddComponentParameter(125, "Color", Color.Secondary);
                headerBuilder.AddComponentParameter(126, "Style", "font-weight: 600; font-size: 12px; margin-top:2px");
                headerBuilder.AddAttribute(127, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(128, label?.LabelName)));
                headerBuilder.CloseComponent();
                headerBuilder.OpenComponent<AlsalioText>(130);
                headerBuilder.AddComponentParameter(131, "Color", Color.Secondary);
                headerBuilder.AddComponentParameter(132, "Style", "font-weight: 400; font-size: 11px; margin-top:0");
                headerBuilder.AddAttribute(133, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(134, label?.LabelDescription)));
                headerBuilder.CloseComponent();
                headerBuilder.CloseElement();
            }));
            optionBuilder.CloseComponent();

            optionBuilder.OpenComponent<MudPaper>(136);
            optionBuilder.AddComponentParameter(137, "Elevation", 0);
            optionBuilder.AddComponentParameter(138, "Style", "display: flex; justify-content: flex-end");
            optionBuilder.AddAttribute(139, "ChildContent", (RenderFragment)(actionBuilder =>
            {
                actionBuilder.OpenComponent<MudButton>(140);
                actionBuilder.AddComponentParameter(141, "Size", Size.Small);
                actionBuilder.AddComponentParameter(142, "Color", Color.Primary);
                actionBuilder.AddComponentParameter(143, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() =>
                    AddLabelToAccounts(label.LabelName, _accountSelected.Select(account => account.AccountNumber).ToArray()))));
                actionBuilder.AddAttribute(144, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(145, "Add")));
                actionBuilder.CloseComponent();

                actionBuilder.OpenComponent<MudButton>(147);
                actionBuilder.AddComponentParameter(148, "Size", Size.Small);
                actionBuilder.AddComponentParameter(149, "Color", Color.Error);
                actionBuilder.AddComponentParameter(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() =>
                    RemoveLabelFromAccounts(label.LabelName, _accountSelected.Select(account => account.AccountNumber).ToArray()))));
                actionBuilder.AddAttribute(151, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(152, "Remove")));
                actionBuilder.CloseComponent();
            }));
            optionBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Grid columns. Account Number renders as a link from GetAccountUrl, and the balance uses
    /// currency format in _cultureInfo. The Labels column sorts by account number because its cells
    /// have no single sortable value.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<AccountViewModel>>(158);
        builder.AddComponentParameter(159, "SortBy", new Func<AccountViewModel, object>(x => x.AccountNumber));
        builder.AddComponentParameter(160, "Title", "Account Number");
        builder.AddAttribute(161, "CellTemplate", (RenderFragment<CellContext<AccountViewModel>>)(context => cellBuilder =>
        {
            cellBuilder.OpenComponent<MudLink>(162);
            cellBuilder.AddComponentParameter(163, "Href", GetAccountUrl(context.Item));
            cellBuilder.AddAttribute(164, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(165, context.Item.AccountNumber)));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AccountViewModel, string>>(167);
        builder.AddComponentParameter(168, "Property", (Expression<Func<AccountViewModel, string>>)(x => x.AccountName));
        builder.AddComponentParameter(169, "Title", "Account Name");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AccountViewModel, string>>(171);
        builder.AddComponentParameter(172, "Property", (Expression<Func<AccountViewModel, string>>)(x => x.AccountStatus));
        builder.AddComponentParameter(173, "Title", "Account Status");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AccountViewModel, string>>(175);
        builder.AddComponentParameter(176, "Property", (Expression<Func<AccountViewModel, string>>)(x => x.SiteCode));
        builder.AddComponentParameter(177, "Title", "Site Code");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AccountViewModel, string>>(179);
        builder.AddComponentParameter(180, "Property", (Expression<Func<AccountViewModel, string>>)(x => x.PhysicalAddress));
        builder.AddComponentParameter(181, "Title", "Physical Address");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AccountViewModel, decimal?>>(183);
        builder.AddComponentParameter(184, "Property", (Expression<Func<AccountViewModel, decimal?>>)(x => x.AccountBalance));
        builder.AddComponentParameter(185, "Title", "Account Balance");
        builder.AddComponentParameter(186, "Format", "c");
        builder.AddComponentParameter(187, "Culture", _cultureInfo);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<AccountViewModel>>(189);
        builder.AddComponentParameter(191, "Title", "Labels");
        builder.AddComponentParameter(192, "SortBy", new Func<AccountViewModel, object>(x => x.AccountNumber));
        builder.AddAttribute(193, "CellTemplate", (RenderFragment<CellContext<AccountViewModel>>)BuildLabelsCell);
        builder.CloseComponent();
    }

    /// <summary>
    /// Fewer than three labels are shown as chips inline. With three or more, the first two are
    /// shown and the rest go into a hover menu; for example, five labels give two chips and a menu
    /// of three.
    /// </summary>
    private RenderFragment BuildLabelsCell(CellContext<AccountViewModel> context) => builder =>
    {
        var labels = context.Item.Labels;
        if (labels.Count < 3)
        {
            builder.OpenComponent<Virtualize<LabelItemDto>>(194);
            builder.AddComponentParameter(195, "Items", labels);
            builder.AddComponentParameter(196, "ChildContent", (RenderFragment<LabelItemDto>)LabelChip);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(202, "div");
        builder.AddAttribute(203, "style", "display: flex");
        builder.AddContent(204, LabelChip(labels[0]));
        builder.AddContent(210, LabelChip(labels[1]));

        builder.OpenComponent<MudMenu>(216);
        builder.AddComponentParameter(217, "FullWidth", false);
        builder.AddComponentParameter(218, "ActivationEvent", MouseEvent.MouseOver);
        builder.AddComponentParameter(219, "AnchorOrigin", Origin.BottomCenter);
        builder.AddComponentParameter(220, "TransformOrigin", Origin.TopRight);
        builder.AddAttribute(221, "ActivatorContent", (RenderFragment)(activatorBuilder =>
        {
            activatorBuilder.OpenComponent<MudIcon>(222);
            activatorBuilder.AddComponentParameter(223, "Size", Size.Small);
            activatorBuilder.AddComponentParameter(224, "Icon", MoreIcon);
            activatorBuilder.CloseComponent();
        }));
        builder.AddAttribute(225, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            menuBuilder.OpenElement(226, "div");
            menuBuilder.AddAttribute(227, "Style", "max-width: 300px; padding: 12px");
            menuBuilder.OpenComponent<Virtualize<LabelItemDto>>(228);
            menuBuilder.AddComponentParameter(229, "Items", labels.Skip(2).ToList());
            menuBuilder.AddComponentParameter(230, "ChildContent", (RenderFragment<LabelItemDto>)LabelChip);
            menuBuilder.CloseComponent();
            menuBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Chip with the label's colour as background and a text colour chosen by
    /// LabelHelper.GetContrastingTextColor from that same colour.
    /// </summary>
    private static RenderFragment LabelChip(LabelItemDto label) => builder =>
    {
        builder.OpenComponent<MudChip<string>>(0);
        builder.AddComponentParameter(1, "Size", Size.Small);
        builder.AddComponentParameter(2, "Style", $"color: {LabelHelper.GetContrastingTextColor(label.LabelColor)}; background-color: {label.LabelColor}");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(4, label.LabelName)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Filter definitions whose Label values are the keys ToAccountQueryDto reads from the filter
    /// dictionary. The per-item ValuesChanged handlers only log; the combined values reach the page
    /// through FilterValuesChanged. Because this is an initializer, only static members such as
    /// SearchLabel can be referenced.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } =
    [
        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.InputSearch,
            Label = "Search",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = value =>
            {
                Console.WriteLine($"Search: {value}");
                return Task.CompletedTask;
            },
            Width = 6
        },

        new AlsalioFilterItem()

        {
            FilterType = AlsalioFilterType.InputDropdown, Label = "Labels",
            ValuesChanged = value =>
            {
                Console.WriteLine($"Labels: {value}");
                return Task.CompletedTask;
            },
            GridStyle = "padding:0 12px 12px 12px",
            SearchMethod = SearchLabel,
            Width = 6
        },

        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.InputSearch, Label = "Suburb", ValuesChanged = value =>
            {
                Console.WriteLine($"Life Support: {value}");
                return Task.CompletedTask;
            },
            Width = 4,
            GridStyle = "padding:12px 12px 0 12px",
            DataList = ["Yes", "No"]
        },

        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.Dropdown, Label = "Account Status",
            ValuesChanged = value =>
            {
                Console.WriteLine($"Account Status: {value}");
                return Task.CompletedTask;
            },
            DataList = ["Active", "Inactive"],
            GridStyle = "padding:12px 12px 0 12px",
            Width = 4
        },

        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.Dropdown, Label = "Account Balance",
            ValuesChanged = value =>
            {
                Console.WriteLine($"Account Status: {value}");
                return Task.CompletedTask;
            },
            DataList = ["Credit balance", "Zero balance", "Debit balance"],
            GridStyle = "padding:12px 12px 0 12px",
            Width = 4
        }
    ];
}
