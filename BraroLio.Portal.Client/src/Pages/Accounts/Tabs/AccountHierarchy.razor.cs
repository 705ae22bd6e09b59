/*
 * Shows a customer's accounts as a searchable tree and loads detail and monthly time-of-use
 * consumption for the chosen account. On each parameter set it fetches the customer's accounts,
 * builds nodes under a root node with Process, and uses SetSelectedExpanded to mark the account
 * from AccountData and expand its ancestors. The render after that starts GetMonthlyConsumptions
 * for the marked node, gated by _isLoading. DoSearch swaps the displayed TreeItems between the
 * root's children and a pruned copy, and NodeSelected loads detail and chart data for a clicked
 * account.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Pages.Accounts;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

[Authorize]
public partial class AccountHierarchy : ComponentBase
{
    [CascadingParameter]
    public required OrgService? OrgService { get; set; }

    [CascadingParameter]
    public ClientConfig? ClientConfig { get; set; }

    [Parameter] public AccountDetailViewModel? AccountData { get; set; }

    public AccountDetailViewModel? SelectedAccountData { get; set; }

    private string _search = string.Empty;
    public Color Color { get; set; } = Color.Error;
    private string SelectedValue { get; set; } = string.Empty;
    private HashSet<TreeItemData> TreeItems { get; set; } = new HashSet<TreeItemData>();

    private TreeItemData? RootTreeItems { get; set; }

    /// <summary>
    /// Converts the tree recursively into MudBlazor items, fully qualified because the nested
    /// TreeItemData class hides MudBlazor's name; each item keeps the node as Value and takes
    /// Expandable from CanExpand.
    /// </summary>
    private static List<MudBlazor.TreeItemData<TreeItemData>> ToTreeItems(HashSet<TreeItemData> items) =>
        items.Select(i => new MudBlazor.TreeItemData<TreeItemData> { Value = i, Expandable = i.CanExpand, Children = ToTreeItems(i.TreeItems) }).ToList();

    private string[] ColorArray => ClientConfig.ComponentColorPalette;

    private TreeItemData? _selectedValue;

    /// <summary>
    /// The root node has no Source, so selecting it only records the selection and leaves
    /// SelectedAccountData unchanged.
    /// </summary>
    private async Task NodeSelected(TreeItemData selected)
    {
        _selectedValue = selected;
        if (!string.IsNullOrEmpty(_selectedValue?.Source?.AccountNumber))
        {
            var accountDto = await OrgService.Api.Account[_selectedValue.Source.AccountNumber].DataAsync();
            SelectedAccountData = accountDto.ToAccountDetailViewModel();
            // Started without await; it returns at its first await and writes the chart fields
            // itself later.
            GetMonthlyConsumptions(_selectedValue.Source.AccountNumber);
        }
    }

    /// <summary>
    /// Blank input restores the full tree; nothing is shown until OnParametersSetAsync has built
    /// RootTreeItems.
    /// </summary>
    private void DoSearch(string e)
    {
        _search = e;
        if (RootTreeItems == null)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(e))
        {
            TreeItems = RootTreeItems.TreeItems;
            return;
        }

        TreeItems = TrimTree(RootTreeItems, e);
    }

    /// <summary>
    /// Returns the children of parent to display for a search. A child whose title contains the
    /// text, ignoring case, is kept as the same object with its whole subtree; otherwise, if any
    /// descendant matches, an expanded copy holding only the matching branches is added. Example:
    /// "1:A" with children "12:B" and "3:C", searched for "12", becomes a copy of "1:A" holding
    /// only "12:B".
    /// </summary>
    private HashSet<TreeItemData> TrimTree(TreeItemData parent, string search)
    {
        var result = new HashSet<TreeItemData>();
        foreach (var child in parent.TreeItems)
        {
            if (child.Title.Contains(search, StringComparison.OrdinalIgnoreCase))
            {
                result.Add(child);
            }
            else
            {
                var found = TrimTree(child, search);
                if (found.Any())
                {
                    // A copy rather than the node itself, so pruning leaves RootTreeItems intact
                    // for when the search is cleared.
                    var d = new TreeItemData(child.Title, child.Icon, child.Number, child.CanExpand)
                    {
                        IconColor = child.IconColor,
                        IsExpanded = true,
                        Source = child.Source,
                        TreeItems = found
                    };
                    result.Add(d);
                }
            }
        }

        return result;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
	    await base.OnAfterRenderAsync(firstRender);

		// Loads the chart for the preselected account once after each parameter set. Because
		// GetMonthlyConsumptions is async void, the flag is cleared here while its request is
		// still pending.
		if (!string.IsNullOrEmpty(_selectedValue?.Source?.AccountNumber) && _isLoading)
		{
			GetMonthlyConsumptions(_selectedValue.Source.AccountNumber);
			_isLoading = false;
		}
	}

	protected override async Task OnParametersSetAsync()
    {
        // Raised first so the following render loads the chart for the node marked below; it stays
        // true on the early returns.
        _isLoading = true;
        await base.OnParametersSetAsync();
        var result = await OrgService.AccountsForCustomer(AccountData?.CustomerCode);
        // With no result or no accounts, the previous tree and search state are kept.
        if (result == null)
        {
            return;
        }

        if (result.Items.Count == 0)
        {
            return;
        }

        // get root node here
        RootTreeItems = new TreeItemData("Customer: Example Rail", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,10v12H2V10l7-3v2l5-2l0,0l0,3H22z M17.2,8.5L18,2h3l0.8,6.5H17.2z M11,18h2v-4h-2V18z M7,18h2v-4H7V18z M17,14h-2v4h2 V14z\"/></g>", canExpand: true);
        var items = result.Items;
	    // The root carries no account number; its Number becomes the count of leaf accounts in the
	    // whole tree.
	    RootTreeItems.Number = Process(RootTreeItems, items);
        
        // When AccountData or its AccountNumber is null, the root itself matches, since its Source
        // is null too.
        SetSelectedExpanded(RootTreeItems, AccountData?.AccountNumber);
        TreeItems = RootTreeItems.TreeItems;
        _searchDisabled = false;
        SelectedAccountData = AccountData;
    }

    /// <summary>
    /// Returns true when parent or any descendant has the target account number. Every child is
    /// visited even after a match, so each branch holding the target is expanded and every other
    /// branch gets IsExpanded false. A matching node is coloured, flagged Selected and expanded if
    /// it can expand; with several matches, _selectedValue ends as the last one visited.
    /// </summary>
    private bool SetSelectedExpanded(TreeItemData parent, string? targetAccount)
    {
        if (parent.Source?.AccountNumber == targetAccount)
        {
            _selectedValue = parent;
            _selectedValue.IconColor = Color.Secondary;
            _selectedValue.Selected = true;
            if (parent.CanExpand)
            {
                parent.IsExpanded = true;
            }
            return true;
        }

        if (parent.TreeItems.Any())
        {
            bool expand = false;
            foreach (var child in parent.TreeItems)
            {
                if (SetSelectedExpanded(child, targetAccount))
                {
                    expand = true;
                }
            }

            parent.IsExpanded = expand;
            return expand;
        }

        return false;
    }

    /// <summary>
    /// Adds one node per DTO under parent, recursing into ChildAccount, and returns the number of
    /// leaf accounts below parent. Example: A with children B and C, plus D with none, gives
    /// A.Number 2 and a return of 3.
    /// </summary>
    private int Process(TreeItemData parent, List<CustomerAccountDto> items)
    {
        int count = 0;
        foreach (var item in items)
        {
            var parentName = $"{item.AccountNumber}:{item.AccountName}";

            var icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";
            var kid = new TreeItemData(parentName, icon)
            {
                Source = item
            };
            parent.TreeItems.Add(kid);
            // Accounts with children keep the group icon and short title and show their leaf
            // count; leaves get the site icon, a title with site code and address, and no Number.
            if (item.ChildAccount.Count != 0)
            {
                kid.Number = Process(kid, item.ChildAccount);
                kid.CanExpand = true;
                count += kid.Number.Value;
            }
            else
            {
                count += 1;
                kid.Icon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,9.3V4h-3v2.6L12,3L2,12h3v8h5v-6h4v6h5v-8h3L19,9.3z M10,10c0-1.1,0.9-2,2-2s2,0.9,2,2H10z\"/></g>";
                kid.CanExpand = false;
                kid.Title = $"{item.AccountNumber}:{item.AccountName} [{item.SiteCode}]  {item.Address}";
            }
        }

        return count;
    }



	/// <summary>
	/// Set when parameters arrive and read by OnAfterRenderAsync to decide whether the chart needs
	/// loading.
	/// </summary>
	private bool _isLoading;
	
    #region Monthly Chart
   
	private List<DateTime>? _monthlyTimeList;
    private List<decimal>? _monthlyGenerationConsumptions;
    private List<decimal>? _monthlyPeakConsumptions;
    private List<decimal>? _monthlyOffPeakConsumptions;
    private List<decimal>? _monthlyShoulderConsumptions;
    private List<decimal>? _monthlyFlatConsumptions;
    private List<decimal>? _monthlyControlledLoadConsumptions;
    private List<decimal>? _monthlyOtherConsumptions;
    private List<string>? _monthlyTotalConsumptions;

    /// <summary>
    /// The counter is incremented before the await, and a response or failure arriving after a
    /// newer call has started is dropped, so a slow earlier request cannot overwrite a later
    /// selection's chart.
    /// </summary>
    private async void GetMonthlyConsumptions(string accountNumber)
    {
        var requestId = ++_monthlyRequestId;
        _isLoading = true;
        ResetGraphVariables();
        
        try
        {
		var response = await OrgService.Api.Account[accountNumber].Data["MonthlyTotalsByTou"]
            .Execute(new Dictionary<string, string>());
        if (requestId != _monthlyRequestId)
        {
            return;
        }
        // A response of another type throws here and is handled by the catch block.
        var data = (MonthlyConsumptionsChartData)response;

        _monthlyTimeList = data.MonthlyTimeList;
        _monthlyGenerationConsumptions = data.MonthlyGenerationConsumptions;
        _monthlyPeakConsumptions = data.MonthlyPeakConsumptions;
        _monthlyOffPeakConsumptions = data.MonthlyOffPeakConsumptions;
        _monthlyShoulderConsumptions = data.MonthlyShoulderConsumptions;
        _monthlyFlatConsumptions = data.MonthlyFlatConsumptions;
        _monthlyControlledLoadConsumptions = data.MonthlyControlledLoadConsumptions;
        _monthlyOtherConsumptions = data.MonthlyOtherConsumptions;
        _monthlyTotalConsumptions = new List<string>();
        // When the time list is null, comparing with null is false and the loop doesn't run. A
        // null series counts as zero, and a series shorter than the time list throws, landing in
        // the catch block.
        for (var i = 0; i < _monthlyTimeList?.Count; i++)
        {
            // Generation and other are left out of the total. Example: peak 1000 and off-peak
            // 234.5 give "1,234.50".
            var totalConsumption = (_monthlyPeakConsumptions?[i] ?? decimal.Zero)
                                   + (_monthlyOffPeakConsumptions?[i] ?? decimal.Zero)
                                   + (_monthlyShoulderConsumptions?[i] ?? decimal.Zero)
                                   + (_monthlyFlatConsumptions?[i] ?? decimal.Zero)
                                   + (_monthlyControlledLoadConsumptions?[i] ?? decimal.Zero);
            _monthlyTotalConsumptions.Add(totalConsumption.ToString("#,##0.00"));
        }

        _isLoading = false;
        StateHasChanged();
        }
        catch (Exception)
        {
            if (requestId != _monthlyRequestId)
            {
                return;
            }
            ResetGraphVariables();
            _isLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Nulls the time list and five of the series, before each fetch and after a failure.
    /// </summary>
    private void ResetGraphVariables()
    {
        _monthlyTimeList = null;
        _monthlyGenerationConsumptions = null;
        _monthlyPeakConsumptions = null;
        _monthlyOffPeakConsumptions = null;
        _monthlyShoulderConsumptions = null;
        _monthlyOtherConsumptions = null;
    }
    #endregion


    private bool _searchDisabled = true;
    /// <summary>
    /// Each chart request takes the next number, and a request whose number is no longer current is
    /// ignored.
    /// </summary>
    private int _monthlyRequestId;

    /// <summary>
    /// One tree node; Number holds the leaf-account count for nodes with children and stays null
    /// for leaves, and Source is null for the root.
    /// </summary>
    private class TreeItemData
    {
        public int? Number { get; set; }

        public bool CanExpand { get; set; }
        public Color IconColor { get; set; }

        public bool IsExpanded { get; set; }

        public bool Selected { get; set; }

        public string Title { get; set; } = string.Empty;

        public string Icon { get; set; } = string.Empty;

        public HashSet<TreeItemData> TreeItems { get; set; } = new HashSet<TreeItemData>();

        /// <summary>
        /// canExpand defaults to true; Process sets it explicitly for each account node.
        /// </summary>
        public TreeItemData(string title, string icon, int? number = null, bool canExpand = true)
        {
            Title = title;
            Icon = icon;
            Number = number;
            CanExpand = canExpand;
        }

	    public CustomerAccountDto? Source { get; set; }
    }
}
