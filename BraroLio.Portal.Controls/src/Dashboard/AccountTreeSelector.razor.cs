/*
 * Backs a MudBlazor tree of customer accounts and reports the chosen account number to the parent
 * through OnAccountSelect. OnParametersSet builds the root items once from InitialAccountNodes,
 * and LoadServerData builds a node's children from the ChildAccounts list the parent node already
 * carries. After the first render, the first initial account is reported as the selection.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.Dashboard;

public partial class AccountTreeSelector : ComponentBase
{
    #region Paramters

    [Parameter]
    public Func<int?, Task<List<AccountNodeViewModel>>> OnGetChildAccounts { get; set; }

    [Parameter]
    public EventCallback<string> OnAccountSelect { get; set; }

    [Parameter]
    public List<AccountNodeViewModel> InitialAccountNodes { get; set; } = new();

    [Parameter] public bool ShowSiteCode { get; set; } = true;

    [Parameter] public bool ShowAccountName { get; set; } = true;

    [Parameter]
    public bool IsLoading { get; set; } = false;

    [Parameter] public bool ShowAddress { get; set; } = false;

    [Parameter]
    public string ChipColor { get; set; } = "#594AE2";
    #endregion

    #region Fields

    public string _selectedAccount { get; set; } = string.Empty;
    private List<TreeItemData<AccountTreeItemData>> AccountTreeItems { get; set; } = new();

    #endregion

    #region Methods

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // With no initial nodes, an empty string is reported as the selection.
            _selectedAccount = InitialAccountNodes.FirstOrDefault()?.AccountNumber ?? "";
            OnAccountSelect.InvokeAsync(_selectedAccount);
        }

        base.OnAfterRender(firstRender);
    }

    private Task<IReadOnlyCollection<TreeItemData<AccountTreeItemData>>> LoadServerData(AccountTreeItemData? parentNode)
    {
        var data = new HashSet<AccountTreeItemData>();

        var id = parentNode.AccountId;

        foreach (CustomerAccountDto account in parentNode.ChildAccounts)
        {
            data.Add(new AccountTreeItemData(account.AccountId, account.AccountNumber, account.AccountName,
                account.SiteCode, account.Address, account.IsHasChild, account.ChildAccount));
        }

        // Stores the built children on the parent node itself, alongside returning them as tree
        // items.
        parentNode.TreeItems = data;

        return Task.FromResult<IReadOnlyCollection<TreeItemData<AccountTreeItemData>>>(data.Select(ToTreeItem).ToList());
    }


    protected override void OnParametersSet()
    {
       // Roots are built only while the list is empty, so later parameter updates do not add
       // duplicates, and changes to InitialAccountNodes after that are not picked up.
       if (AccountTreeItems.Count == 0)

        {
            foreach (AccountNodeViewModel account in InitialAccountNodes)
            {
                AccountTreeItems.Add(ToTreeItem(new AccountTreeItemData(account.AccountId, account.AccountNumber, account.AccountName,
                account.SiteCode, account.PhysicalAddress, account.IsHasChild, account.ChildAccounts)));
            }
        }

    }

    private static TreeItemData<AccountTreeItemData> ToTreeItem(AccountTreeItemData item)
    {
        // Expandable follows CanExpand, so the tree shows an expand arrow only for nodes the data
        // marks as expandable.
        return new TreeItemData<AccountTreeItemData> { Value = item, Expandable = item.CanExpand };
    }

    private async Task<List<AccountNodeViewModel>> CallGetChildAccounts(int? id)
    {
        List<AccountNodeViewModel> data = new();

        // With no callback set, an empty list is returned.
        if (OnGetChildAccounts is not null)
        {
            data = await OnGetChildAccounts(id);
        }

        return data;
    }

    private void OnNodeClick(string value)
    {
        _selectedAccount = value;
        OnAccountSelect.InvokeAsync(_selectedAccount);
    }

    /// <summary>
    /// Expects "#RRGGBB" and weights the channels by perceived brightness; for the default
    /// "#594AE2", r=89, g=74, b=226 gives (26.6+43.4+25.8)/255 ≈ 0.38, so white text is chosen.
    /// </summary>
    public static string GetContrastingTextColor(string hexColor)
    {
        if (string.IsNullOrEmpty(hexColor))
            return "#000000"; 

        // A string shorter than seven characters makes Substring throw, and non-hex digits make
        // the conversion throw.
        int r = Convert.ToInt32(hexColor.Substring(1, 2), 16);
        int g = Convert.ToInt32(hexColor.Substring(3, 2), 16);
        int b = Convert.ToInt32(hexColor.Substring(5, 2), 16);

        double luminance = (0.299 * r + 0.587 * g + 0.114 * b) / 255;
        return (luminance > 0.5) ? "#000000" : "#ffffff";
    }

    #endregion
}
