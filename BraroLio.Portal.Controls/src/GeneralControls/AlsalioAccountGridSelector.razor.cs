/*
 * Lets a user search an organisation's accounts, filter them by label, page through the results
 * and pick accounts into the bound AccountsSelected list of account numbers. After the first
 * render it loads labels and the first page of accounts through the org service API, then marks
 * rows already in AccountsSelected. Filter changes only rebuild _accountQuery; OnLookupAccounts
 * reruns page 1 and OnLoadMoreAccounts appends the next page. Selection flows from the grid into
 * AccountsSelected through OnSelectedItemsChanged, and back to the grid through
 * UpdateSelectedAccounts.
 */
#nullable disable
using BraroLio.Portal.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.Account;
using System.Linq.Expressions;
using Plotly.Blazor;
using Microsoft.Extensions.Logging;
using CsvHelper;
using System.Globalization;
using CsvHelper.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using BraroLio.Portal.Controls.General;
using System.Text.Json;
using BraroLio.Portal.Model.Models.Label;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioAccountGridSelector
{
    #region Properties and Fields

    #region Fields

    /// <summary>
    /// Read by SearchLabel. Each instance fills it on first render with its own label names.
    /// </summary>
    private string[] _labelString = Array.Empty<string>();
    private string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Set once in OnInitializedAsync from the cascaded task, and every API call in this class goes
    /// through it.
    /// </summary>
    private OrgService _orgService;

    /// <summary>
    /// Rows currently loaded: a lookup replaces them, and "load more" appends the next page to
    /// them.
    /// </summary>
    private List<AccountSelectItemViewModel> _accountItems = [];
    private List<LabelViewModel> _labels = [];
    /// <summary>
    /// The grid's checked rows, matched against AccountsSelected by AccountNumber rather than by
    /// reference.
    /// </summary>
    private HashSet<AccountSelectItemViewModel> _selectedItems = [];
    private AlsalioFilterGroup _alsalioFilterGroupRef;
    /// <summary>
    /// Starts non-null so calls made on it before the markup reference is bound do not throw.
    /// </summary>
    private AlsalioDataGrid<AccountSelectItemViewModel> _alsalioDataGrid = new AlsalioDataGrid<AccountSelectItemViewModel>();

    // Pagination
    private int _totalPage;
    /// <summary>
    /// Page number returned by the last successful ListAsync; "load more" asks for this plus one.
    /// </summary>
    private int _currentPage;
    private bool _showLoadMore;

    private bool _loading;
    
    /// <summary>
    /// The query every GetAccountItems call sends; FilterValuesChanged replaces it as a whole.
    /// </summary>
    private AccountQueryDto _accountQuery;

    /// <summary>
    /// ToAccountQueryDto reads the filter values by these labels, "Search" and "Labels", and the
    /// list order matters because OnInitializedAsync addresses the label filter as index 1. These
    /// ValuesChanged handlers only log; the query is rebuilt in FilterValuesChanged.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new List<AlsalioFilterItem>
    {
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.String,
            Label = "Search",
            GridStyle = "",
            ValuesChanged = async (string value) => 
            {
                Console.WriteLine("Search: " + value);
                await Task.CompletedTask;
            },
            Width = 6,
        },
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.ComboTags,
            Label = "Labels",
            ValuesChanged = async (string value) => 
            {
                Console.WriteLine("Labels: " + value);
                await Task.CompletedTask;
            },
            GridStyle = "position:relative; top: -28px",
            Width = 6
        }
    };
    #endregion

    #region Parameters

    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }

    /// <summary>
    /// Null means no cap on how many accounts can be selected.
    /// </summary>
    [Parameter]
    public int? MaxSelectionNumber { get; set; } = null;

    [Parameter]
    public bool IsChildAccountOnly { get; set; }

    [Parameter]
    public string InitialSearch { get; set; } = string.Empty;

    /// <summary>
    /// The list is changed in place and then passed back through AccountsSelectedChanged, so a list
    /// handed in by the parent is the same instance that gets edited.
    /// </summary>
    [Parameter]
    public List<string> AccountsSelected { get; set; } = new List<string>();

    [Parameter]
    public EventCallback<List<string>> AccountsSelectedChanged { get; set; }

    #endregion

    #region Private properties

    private List<BreadcrumbItem> Breadcrumbs { get; set; } = new List<BreadcrumbItem>();
    private bool HasError { get; set; } = false;
    private CultureInfo _cultureInfo = new CultureInfo("en-AU");

    #endregion

    #endregion

    #region Lifecycle methods
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Gives the label combo its autocomplete source, which filters _labelString.
        FilterItems[1].SearchMethod = SearchLabel;

        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
        // First query: page 1, the maximum page size, the initial search text and the child-only
        // flag from the parameters.
        _accountQuery = new AccountQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
            Search = InitialSearch,
            IsChildAccountOnly = IsChildAccountOnly
        };
        
        // Keeps the grid in its loading state until OnAfterRenderAsync has fetched the first page.
        _loading = true;
        StateHasChanged();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The @ref fields (_alsalioFilterGroupRef, _alsalioDataGrid) are only bound after the first
        // render, so the initial loading runs here rather than in OnInitializedAsync.
        if (firstRender)
        {
            // Shows InitialSearch in the filter box so the UI matches the query already built from
            // it.
            _alsalioFilterGroupRef?.SetFieldValue("Search", InitialSearch);
            _labels = await GetLabels();
            _labelString = _labels.Select(label => label.LabelName).ToArray()!;
            // Renders once here so the label names are available before the account fetch
            // finishes.
            StateHasChanged();
            _accountQuery!.PageNum = 1;
            _accountItems = await  GetAccountItems();
            _loading = false;
            // Resets the grid and then re-checks rows whose numbers are already in
            // AccountsSelected, so earlier choices appear selected.
            _alsalioDataGrid.OnResetClick();
            StateHasChanged();
            UpdateSelectedAccounts();
        }
    }
    #endregion

    #region Method

    private async Task FilterValuesChanged(Dictionary<string,string> values)
    {
        Console.WriteLine("FilterValuesChanged!!!");
        Console.WriteLine("Count: " + values.Count);
        foreach (var v in values)
        {
            Console.WriteLine(v.Key + ": " + v.Value);
        }
        // The rebuilt query always starts at page 1 and keeps the child-only flag.
        var accountQuery = ToAccountQueryDto(values);
        // "Load more" pages the rows already shown, so it is hidden once the filter really changes.
        if ((accountQuery.Search ?? "") != (_accountQuery?.Search ?? "") || (accountQuery.Labels?.FirstOrDefault() ?? "") != (_accountQuery?.Labels?.FirstOrDefault() ?? ""))
        {
            _showLoadMore = false;
        }
        _accountQuery = accountQuery;
        Console.WriteLine("_accountQuery values:");
        Console.WriteLine("Search: " + _accountQuery.Search);
        Console.WriteLine("Labels: " + _accountQuery.Labels?.ToString());
        Console.WriteLine("END FilterValuesChanged!!!");
        StateHasChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Reads both keys with the indexer, so the dictionary must contain "Search" and "Labels". A
    /// null value leaves that field unset, and a label value becomes a one-element array:
    /// {"Search":"smith","Labels":"VIP"} gives Search "smith" and Labels ["VIP"].
    /// </summary>
    private AccountQueryDto ToAccountQueryDto(Dictionary<string,string> filterItems)
    {
        Console.WriteLine("ToAccountQueryDto Start");
        foreach (var v in filterItems)
        {
            Console.WriteLine(v.Key + ": " + v.Value);
        }
        var accountQuery = new AccountQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
            IsChildAccountOnly = IsChildAccountOnly
        };
        var search = filterItems["Search"];
        if (search != null)
        {
            accountQuery.Search = search;
        }
        var labels = filterItems["Labels"];
        if (labels != null)
        {
            accountQuery.Labels = new[] { labels };
        }
        Console.WriteLine("ToAccountQueryDto End");
        return accountQuery;
    }
    
    /// <summary>
    /// Replaces the rows with page 1 of the current query and clears the grid selection. It then
    /// re-checks loaded rows from AccountsSelected, so choices made under earlier searches survive
    /// a new search.
    /// </summary>
    private async void OnLookupAccounts()
    {
        _loading = true;
        _accountQuery!.PageNum = 1;
        _accountItems = await GetAccountItems();  
        _loading = false;
        _selectedItems.Clear();
        _alsalioDataGrid.OnResetClick();
        UpdateSelectedAccounts();
        StateHasChanged();
    }

    /// <summary>
    /// With page 2 of 5 loaded, it requests page 3 and appends it. GetAccountItems refreshes
    /// _currentPage and _showLoadMore, so the button hides once page 5 arrives. The selection is
    /// left as it is.
    /// </summary>
    private async void OnLoadMoreAccounts()
    {
        _loading = true;
        _accountQuery!.PageNum = _currentPage + 1;

        var newItems = await GetAccountItems();
        _accountItems = _accountItems.Concat(newItems).ToList();
        _loading = false;
        StateHasChanged();
    }

    private async Task<List<LabelViewModel>> GetLabels()
    {
        // Fetches only labels whose entity type is "Account".
        var result = await _orgService.Api.Label["Account"].ListAsync();
        return result.Items.Select(item => new LabelViewModel
        {
            Colour = item.LabelColor,
            LabelName = item.LabelName,
            LabelDescription = item.LabelDescription
        }).ToList();
    }

    /// <summary>
    /// If the call throws, the exception message is logged and an empty list is returned, and the
    /// paging fields keep their old values. A zero TotalCount also yields an empty list.
    /// </summary>
    private async Task<List<AccountSelectItemViewModel>> GetAccountItems()
    {
        var accountItems = new List<AccountSelectItemViewModel>();
        try
        {
            Console.WriteLine("GetAccountItems - Search:" + _accountQuery.Search);
            Console.WriteLine("GetAccountItems - Labels:" + _accountQuery.Labels?.ToString());
            var result = await _orgService.Api.Account.ListAsync(_accountQuery);
            _totalPage = result.TotalPages;
            _currentPage = result.PageNum;
            // For example, TotalPages 3 with PageNum 3 hides the "load more" button, and PageNum 2
            // shows it.
            _showLoadMore = _totalPage != _currentPage;
            if (result.TotalCount != 0)
            {
                var items = result.Items;
            
                accountItems = items.Select(ToAccountSelectItemViewModel).ToList();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        return accountItems;
    }

    /// <summary>
    /// Two passes run here. The first removes from AccountsSelected the loaded rows that are no
    /// longer checked; only loaded rows are touched, so numbers picked under other searches stay.
    /// The second adds newly checked numbers while the count is under MaxSelectionNumber. For
    /// example, with a maximum of 2 and ["A"] already chosen, checking A, B and C adds B and skips
    /// C.
    /// </summary>
    private void OnSelectedItemsChanged(IEnumerable<AccountSelectItemViewModel> items)
    {
        _selectedItems = items.ToHashSet();

        foreach (var account in _accountItems.Where(account => AccountsSelected.Contains(account.AccountNumber)
                     && _selectedItems.All(item => item.AccountNumber != account.AccountNumber)))
        {
            AccountsSelected.Remove(account.AccountNumber);
        }

        foreach (var selectedItem in _selectedItems.Where(selectedItem => !AccountsSelected.Contains(selectedItem.AccountNumber)))
        {
            if(MaxSelectionNumber != null && AccountsSelected.Count < MaxSelectionNumber)
                AccountsSelected.Add(selectedItem.AccountNumber);
            else if(MaxSelectionNumber == null)
                AccountsSelected.Add(selectedItem.AccountNumber);
        }

        AccountsSelectedChanged.InvokeAsync(AccountsSelected);
        StateHasChanged();
    }

    private string GetSiteUrl(AccountSelectItemViewModel account) => $"/Org/{OrgCode}/Site/{account.SiteCode}";

    private string GetAccountUrl(AccountSelectItemViewModel account) => $"/Org/{OrgCode}/Account/{account.AccountNumber}/General";

    /// <summary>
    /// An empty input returns every label name; otherwise it matches substrings ignoring case, so
    /// "ip" matches "VIP".
    /// </summary>
    private async Task<IEnumerable<string>> SearchLabel(string value)
    {
        await Task.Delay(5);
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
    /// The server is updated first, and the loaded rows change only if that call succeeds; a
    /// failure is logged and the rows are left as they were.
    /// </summary>
    private async void AddLabel(string labelName, string[] accounts)
    {
        try
        {
            Console.WriteLine(labelName);
            await _orgService.Api.Label["Account"][labelName].AddLabelToEntities(accounts);
            UpdateItemsLabel(labelName, accounts,LabelActionType.Add);
        }
        catch(Exception e)
        {
            Console.WriteLine(e);
        }
    }

    private async void RemoveLabel(string labelName, string[] accounts)
    {
        try
        {
            Console.WriteLine(labelName);
            await _orgService.Api.Label["Account"][labelName].RemoveLabelFromEntities(accounts);
            UpdateItemsLabel(labelName, accounts,LabelActionType.Remove);
        }
        catch(Exception e)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// Expects each account number to be among the loaded rows and, when adding, the label name to
    /// be in _labels. A removal drops every entry with that name from the row.
    /// </summary>
    private void UpdateItemsLabel(string labelName, string[] accounts, LabelActionType action)
    {
        foreach (var accountNumber in accounts)
        {
            var accountItem = _accountItems.FirstOrDefault(item => item.AccountNumber == accountNumber);
            var label = _labels.FirstOrDefault(label => label.LabelName == labelName);
            
            if (action == LabelActionType.Remove)
            {
                accountItem!.Labels.RemoveAll(label => label.LabelName == labelName);
            }
            else if (action == LabelActionType.Add)
            {
                accountItem!.Labels.Add(new LabelItemDto
                {
                    LabelEntityTypeName = "Account",
                    LabelName = label!.LabelName,
                    LabelDescription = label.LabelDescription,
                    LabelColor = label.Colour
                });
            }
        }
        StateHasChanged();
    }

    private static AccountSelectItemViewModel ToAccountSelectItemViewModel(AccountItemDto accountItemDto)
    {
         return new AccountSelectItemViewModel
         {
            AccountNumber =  accountItemDto.AccountNumber,
            AccountName = accountItemDto.AccountName,
            AccountStatus = accountItemDto.AccountStatus,
            SiteCode = accountItemDto.SiteCode,
            PhysicalAddress = accountItemDto.PhysicalAddress,
            AccountBalance = accountItemDto.AccountBalance,
            Labels =  accountItemDto.Labels,
            ActualStartDate = accountItemDto.ActualStartDate,
            ActualEndDate = accountItemDto.ActualEndDate
        };
    }

    /// <summary>
    /// Expects "#RRGGBB" and computes weighted luminance in the range 0 to 1; for example,
    /// "#FFD700" gives (76.2 + 126.2 + 0) / 255 ≈ 0.79, which is above 0.5, so the text is black.
    /// An empty or null colour also gives black.
    /// </summary>
    private static string GetContrastingTextColor(string hexColor)
    {
        if(string.IsNullOrEmpty(hexColor))
            return "#000000";

        int r = Convert.ToInt32(hexColor.Substring(1, 2), 16);
        int g = Convert.ToInt32(hexColor.Substring(3, 2), 16);
        int b = Convert.ToInt32(hexColor.Substring(5, 2), 16);
        
        double brightness = (0.299 * r + 0.587 * g + 0.114 * b) / 255;
        return brightness > 0.5 ? "#000000" : "#ffffff";
    }

    /// <summary>
    /// The chip's text is an account number; it is removed, the change is reported, and the grid's
    /// checks are resynced.
    /// </summary>
    private void Closed(MudChip<string> chip)
    {
        AccountsSelected.Remove(chip.Text);
        AccountsSelectedChanged.InvokeAsync(AccountsSelected);
        UpdateSelectedAccounts();
    }

    /// <summary>
    /// Empties the bound list and unchecks every row in the grid.
    /// </summary>
    private void OnClearAll()
    {
        AccountsSelected.Clear();
        AccountsSelectedChanged.InvokeAsync(AccountsSelected);
        _alsalioDataGrid.UpdateSelectedItems(new HashSet<AccountSelectItemViewModel>());
    }

    private void UpdateSelectedAccounts()
    {
        // Only loaded rows can be checked, so selected numbers from other searches stay in
        // AccountsSelected without appearing in the grid.
        _selectedItems = _accountItems.Where(item => AccountsSelected.Contains(item.AccountNumber)).ToHashSet();
        _alsalioDataGrid.UpdateSelectedItems(_selectedItems);
        StateHasChanged();
    }
    
    private void AddToAccountsSelected()
    {
        // Adds numbers of checked rows that are not yet in the list, storing a null AccountNumber
        // as an empty string.
        foreach (var item in _selectedItems.Where(item => !AccountsSelected.Contains(item.AccountNumber ?? string.Empty)))
        {
            AccountsSelected.Add(item.AccountNumber ?? string.Empty);
            
            // When MaxSelectionNumber is null the lifted comparison is false, so the loop never
            // breaks and every item is added.
            if(AccountsSelected.Count > MaxSelectionNumber)
                break;
        }
    }
    #endregion
}
