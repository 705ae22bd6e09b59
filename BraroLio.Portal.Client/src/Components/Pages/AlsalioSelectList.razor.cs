/*
 * Renders a two-panel site picker: a selection panel that shows the chosen site codes as closable
 * chips, with compare and clear buttons, and a site explorer that switches between a paged,
 * searchable site list and an account tree that loads its nodes on demand. Both explorer views
 * render the same checkbox through RenderSiteCheckBox, so selection state lives only in
 * SelectedIdList, and each change to it is pushed to the parent through OnUpdateSelectedIds. Data
 * is never fetched here directly: page lookups go out through OnGetList and child accounts through
 * OnGetChildAccounts, and fetched pages come back only through the ListPage parameter. The account
 * tree is seeded from InitialAccountNodes while it is empty and then grows in place as nodes are
 * expanded.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioSelectList : ComponentBase
    {
        /// <summary>
        /// Raised by the Compare sites button and carries no data, so the receiver has only the ids
        /// last sent through OnUpdateSelectedIds.
        /// </summary>
        [Parameter] public EventCallback OnCompareSites { get; set; }
        /// <summary>
        /// Receives the SelectedIdList instance itself after each add, remove or clear, so later
        /// changes here show through any reference the receiver keeps.
        /// </summary>
        [Parameter] public EventCallback<List<string>> OnUpdateSelectedIds { get; set; }
        /// <summary>
        /// Called with page number, search text and label query, in that order; CallOnGetList
        /// discards the returned page, so new results appear only once the parent updates ListPage.
        /// </summary>
        [Parameter] public Func<int, string, string, Task<ListPageViewModel<SiteViewModel>?>>? OnGetList { get; set; } = null;
        /// <summary>
        /// Given a parent account id, returns that account's children; when it is unset, expanded
        /// nodes get an empty child set.
        /// </summary>
        [Parameter] public Func<int?, Task<List<AccountNodeViewModel>>>? OnGetChildAccounts { get; set; } = null;
        /// <summary>
        /// Updated by the search box and sent as the second OnGetList argument.
        /// </summary>
        private string _searchString = string.Empty;
        /// <summary>
        /// Last label selection from the autocomplete; changing it alone triggers no lookup.
        /// </summary>
        private string _labelQuery = string.Empty;
        /// <summary>
        /// Site codes currently chosen, in the order they were picked; checkbox states, chips and
        /// the counter all read this list.
        /// </summary>
        private List<string> SelectedIdList { get; set; } = new List<string>();
        /// <summary>
        /// Page shown by the list view; its Items, CurrentPageNumber and TotalPageNumber drive the
        /// checkbox rows and the pager.
        /// </summary>
        [Parameter] public ListPageViewModel<SiteViewModel> ListPage { get; set; } = new ListPageViewModel<SiteViewModel>(); 
        /// <summary>
        /// Read only while AccountTreeItems is empty, see OnParametersSet.
        /// </summary>
        [Parameter] public List<AccountNodeViewModel> InitialAccountNodes { get; set; } = new List<AccountNodeViewModel>();
        /// <summary>
        /// Candidate labels that SearchLabel filters for the label autocomplete.
        /// </summary>
        [Parameter] public string[] LabelString { get; set; } = [];
        /// <summary>
        /// Root nodes of the account tree; child nodes hang off each item's TreeItems once they are
        /// loaded.
        /// </summary>
        private HashSet<AccountTreeItemData> AccountTreeItems { get; set; } = new HashSet<AccountTreeItemData>();
        /// <summary>
        /// Upper bound on SelectedIdList, enforced through DisableCheckbox; the counter text in
        /// BuildSelectionPanel writes its own literal 8 and does not read this field.
        /// </summary>
        private static int _maxIdSelected = 8;

        /// <summary>
        /// False shows the site list and true shows the account tree; the component starts on the
        /// list.
        /// </summary>
        private bool _isAccountTreeView;

        /// <summary>
        /// Markup handed to icon parameters; the other icon constants below are used the same way.
        /// </summary>
        private const string ChipCloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.59 8L12 10.59 9.41 8 8 9.41 10.59 12 8 14.59 9.41 16 12 13.41 14.59 16 16 14.59 13.41 12 16 9.41 14.59 8zM12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string ManageSearchIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><path d=\"M7,9H2V7h5V9z M7,12H2v2h5V12z M20.59,19l-3.83-3.83C15.96,15.69,15.02,16,14,16c-2.76,0-5-2.24-5-5s2.24-5,5-5s5,2.24,5,5 c0,1.02-0.31,1.96-0.83,2.75L22,17.59L20.59,19z M17,11c0-1.65-1.35-3-3-3s-3,1.35-3,3s1.35,3,3,3S17,12.65,17,11z M2,19h10v-2H2 V19z\"/></g>";
        private const string AccountTreeIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M22,11V3h-7v3H9V3H2v8h7V8h2v10h4v3h7v-8h-7v3h-2V8h2v3H22z M7,9H4V5h3V9z M17,15h3v4h-3V15z M17,5h3v4h-3V5z\"/>";
        private const string PreviousPageIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.41 16.59L10.83 12l4.58-4.59L14 6l-6 6 6 6 1.41-1.41z\"/>";
        private const string NextPageIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8.59 16.59L13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41z\"/>";

        /// <summary>
        /// On hover the explorer paper widens to 500px at once; after the pointer leaves, it waits
        /// 0.8s before returning to full width. The remaining rules trim padding on tree items and
        /// checkboxes.
        /// </summary>
        private const string ExplorerStyles = "<style>\r\n    .alsalio-accounts{\r\n    position: relative;\r\n    width: 100%;\r\n    transition: width 0.3s;\r\n    z-index: 100;\r\n    }\r\n    .alsalio-accounts:hover{\r\n    z-index: 100;\r\n    width: 500px !important;\r\n    transition-delay: 0s; \r\n    }\r\n    .alsalio-accounts:not(:hover) {\r\n        transition-delay: 0.8s;\r\n    }\r\n    .alsalio-tree-item{\r\n    overflow: hidden;\r\n    }\r\n    .alsalio-tree-item .mud-treeview-item-content{\r\n    padding: 0;\r\n    }\r\n    .alsalio-tree-item .mud-treeview-item-content .mud-treeview-item-arrow{\r\n    padding: 0;\r\n    }\r\n    .alsalio-tree-item button{\r\n    font-size: 0.9rem;\r\n    padding: 8px;\r\n    margin-inline-start:1px !important;\r\n    }\r\n    .mud-checkbox span{\r\n    padding: 4px;\r\n    }\r\n</style>";

        /// <summary>
        /// Builds the selection panel, then the explorer, then appends the style block; the
        /// explorer paper carries the alsalio-accounts class that the style block targets.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Style", "background-color: white; width: 100%; padding: 8px; margin-top: 15px; margin-bottom: 15px;");
            builder.AddComponentParameter(2, "Elevation", 25);
            // Each panel is passed as a RenderFragment, so it is built in its own fragment with
            // sequence numbers restarting at 0.
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildSelectionPanel);
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(4);
            builder.AddComponentParameter(5, "Style", "background-color: white; padding: 8px; ");
            builder.AddComponentParameter(6, "Elevation", 25);
            builder.AddComponentParameter(7, "Class", "alsalio-accounts");
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)BuildSiteExplorer);
            builder.CloseComponent();

            builder.AddMarkupContent(9, ExplorerStyles);
        }

        /// <summary>
        /// Compare button, counter, chip area and clear button all read SelectedIdList at render
        /// time, so one render after any change updates them together.
        /// </summary>
        private void BuildSelectionPanel(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mt-2");
            builder.OpenComponent<MudButton>(2);
            builder.AddComponentParameter(3, "Size", Size.Small);
            builder.AddComponentParameter(4, "Variant", Variant.Outlined);
            builder.AddComponentParameter(5, "Color", Color.Primary);
            builder.AddComponentParameter(6, "FullWidth", true);
            // Compare stays disabled until at least one site is chosen.
            builder.AddComponentParameter(7, "Disabled", SelectedIdList.Count == 0);
            builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCompareSitesClick));
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Compare sites")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "text-align: center");
            builder.OpenComponent<MudText>(12);
            builder.AddComponentParameter(13, "Color", Color.Secondary);
            builder.AddComponentParameter(14, "Style", "font-weight: 500; font-size: 12px");
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(0, "Selected sites: ");
                content.AddContent(1, SelectedIdList.Count);
                // With three sites chosen this reads "Selected sites: 3/8".
                content.AddContent(2, "/8");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "height: 120px; overflow: scroll");
            // An empty selection shows a prompt instead of an empty chip set.
            if (SelectedIdList.Count == 0)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "mt-8");
                builder.AddAttribute(20, "style", "text-align: center");
                builder.OpenComponent<MudText>(21);
                builder.AddComponentParameter(22, "Color", Color.Secondary);
                builder.AddComponentParameter(23, "Style", "font-weight: 500; font-size: 12px");
                builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Please select the sites you would like to compare.")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<MudChipSet<string>>(25);
                builder.AddComponentParameter(26, "AllClosable", true);
                // Closing a chip removes its Text from the selection in Closed, so chip Text must
                // stay the site code.
                builder.AddComponentParameter(27, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, Closed));
                builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(chips =>
                {
                    // Chips appear in the order the sites were selected.
                    foreach (var siteCode in SelectedIdList)
                    {
                        chips.OpenComponent<AlsalioMiniChip>(0);
                        chips.AddComponentParameter(1, "Variant", Variant.Filled);
                        chips.AddComponentParameter(2, "Text", siteCode);
                        chips.AddComponentParameter(3, "CloseIcon", ChipCloseIcon);
                        chips.AddComponentParameter(4, "Color", Color.Secondary);
                        chips.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenComponent<MudButton>(29);
            builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearAll));
            builder.AddComponentParameter(31, "Size", Size.Small);
            builder.AddComponentParameter(32, "FullWidth", true);
            builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(content => content.AddContent(0, "clear all")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Header with two view toggles and a title, then either the account tree or the site list,
        /// chosen by _isAccountTreeView.
        /// </summary>
        private void BuildSiteExplorer(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; justify-content: space-between");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: flex; margin-left: 10px");

            builder.OpenComponent<MudIconButton>(4);
            builder.AddComponentParameter(5, "Icon", ManageSearchIcon);
            // The active view's button is drawn in Primary and the other in Secondary; the next
            // button uses the opposite pair.
            builder.AddComponentParameter(6, "Color", _isAccountTreeView ? Color.Secondary : Color.Primary);
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchListView(false)));
            builder.AddComponentParameter(8, "Size", Size.Small);
            builder.AddComponentParameter(9, "aria-label", "ManageSearch");
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(10);
            builder.AddComponentParameter(11, "Icon", AccountTreeIcon);
            builder.AddComponentParameter(12, "Color", _isAccountTreeView ? Color.Primary : Color.Secondary);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchListView(true)));
            builder.AddComponentParameter(14, "Size", Size.Small);
            builder.AddComponentParameter(15, "aria-label", "AccountTree");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<AlsalioText>(16);
            builder.AddComponentParameter(17, "Color", Color.Secondary);
            builder.AddComponentParameter(18, "Class", "mt-1");
            builder.AddComponentParameter(19, "Style", "font-weight: 500; font-size: 12px;");
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(content => content.AddContent(0, "SITE EXPLORER")));
            builder.CloseComponent();
            builder.CloseElement();

            // The tree is capped at 700px and scrolls; the list view sets no height cap here.
            if (_isAccountTreeView)
            {
                builder.OpenComponent<MudPaper>(21);
                builder.AddComponentParameter(22, "Elevation", 0);
                builder.AddComponentParameter(23, "MaxHeight", "700px");
                builder.AddComponentParameter(24, "Style", "overflow: scroll;");
                builder.AddComponentParameter(25, "ChildContent", (RenderFragment)BuildAccountTree);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudPaper>(26);
                builder.AddComponentParameter(27, "Elevation", 0);
                builder.AddComponentParameter(28, "ChildContent", (RenderFragment)BuildSiteList);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// ServerData fetches children for an expanded node through LoadServerData, which also
        /// stores them on that node, so the ItemTemplate can pass them as Items on later renders.
        /// </summary>
        private void BuildAccountTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTreeView<AccountTreeItemData>>(0);
            // The lambda dereferences node, so it works only for calls that pass a node.
            builder.AddComponentParameter(1, "ServerData", new Func<AccountTreeItemData?, Task<IReadOnlyCollection<TreeItemData<AccountTreeItemData?>>>>(async node => ToMudItems(await LoadServerData(node!))!));
            builder.AddComponentParameter(2, "Items", ToMudItems(AccountTreeItems));
            builder.AddComponentParameter(3, "ItemTemplate", (RenderFragment<TreeItemData<AccountTreeItemData>>)(data => itemBuilder =>
            {
                var item = data.Value!;
                itemBuilder.OpenComponent<MudTreeViewItem<AccountTreeItemData>>(0);
                itemBuilder.AddComponentParameter(1, "Value", item);
                // While a node's children are not loaded, TreeItems is passed through ToMudItems
                // as is.
                itemBuilder.AddComponentParameter(2, "Items", ToMudItems(item.TreeItems));
                itemBuilder.AddComponentParameter(3, "ExpandButtonIconColor", Color.Primary);
                // CanExpand comes from the node's child flag, so nodes without children show no
                // expand arrow.
                itemBuilder.AddComponentParameter(4, "CanExpand", item.CanExpand);
                itemBuilder.AddComponentParameter(5, "Class", "alsalio-tree-item");
                // Each tree row is a site checkbox labeled with the account number on the chip and
                // the site code as caption; the address line appears only when the node has an
                // address.
                itemBuilder.AddComponentParameter(6, "BodyContent", (RenderFragment<MudTreeViewItem<AccountTreeItemData>>)(context => contentBuilder =>
                    RenderSiteCheckBox(contentBuilder, 0, item.SiteCode, "margin: 0", labelBuilder =>
                        RenderSiteLabel(labelBuilder, 0, item.AccountNumber, item.SiteCode, item.PhysicalAddress, item.PhysicalAddress != null))));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// MudTreeView takes its nodes wrapped in its own item type; the account nodes stay the values.
        /// </summary>
        private static IReadOnlyCollection<TreeItemData<AccountTreeItemData?>>? ToMudItems(IEnumerable<AccountTreeItemData>? items) =>
            items?.Select(i => new TreeItemData<AccountTreeItemData?> { Value = i }).ToList();

        /// <summary>
        /// Top to bottom: label filter, search box, lookup button, the current page's site
        /// checkboxes, then the pager.
        /// </summary>
        private void BuildSiteList(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin: 0 8px 8px 8px");
            builder.OpenComponent<AlsalioMultiAutoComplete<string>>(2);
            builder.AddComponentParameter(3, "Label", "Labels");
            builder.AddComponentParameter(4, "Margin", Margin.Dense);
            builder.AddComponentParameter(5, "SearchFunc", new Func<string, Task<IEnumerable<string>>>(SearchLabel));
            builder.AddComponentParameter(6, "Dense", true);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            // Only records the label choice; the new label query goes out on the next lookup,
            // search edit or page change.
            builder.AddComponentParameter(8, "SelectedItemsChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "style", "margin: 8px 8px 0 8px");
            builder.OpenComponent<MudTextField<string>>(11);
            builder.AddComponentParameter(12, "Value", _searchString);
            builder.AddComponentParameter(13, "style", "padding:0 0; margin-bottom: 0");
            builder.AddComponentParameter(14, "Label", "Search");
            builder.AddComponentParameter(15, "Variant", Variant.Outlined);
            builder.AddComponentParameter(16, "Margin", Margin.Dense);
            // Each edit of the search text stores it and then fetches page 1, so a new search
            // always restarts paging.
            builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, (string s) =>
            {
                _searchString = s;
                UpdateFilteredItems(s);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "style", "margin: 8px 8px 0 8px");
            builder.OpenComponent<MudButton>(20);
            builder.AddComponentParameter(21, "Variant", Variant.Outlined);
            builder.AddComponentParameter(22, "Color", Color.Primary);
            builder.AddComponentParameter(23, "FullWidth", true);
            // The explicit lookup also starts from page 1 and uses the current search text and
            // label query.
            builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => CallOnGetList(1))));
            builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Look up sites")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "style", "padding-left: 8px");
            // Every row reuses sequence 28; the region opened in RenderSiteCheckBox gives each row
            // its own numbering, which is what allows the same number to repeat in a loop.
            foreach (var item in ListPage.Items)
            {
                // List rows reverse the tree's label: site code on the chip, account number as
                // caption, and the address line always shown, even when it is null.
                RenderSiteCheckBox(builder, 28, item.SiteCode, "margin: 5px 0", labelBuilder =>
                    RenderSiteLabel(labelBuilder, 0, item.SiteCode, item.AccountNumber, item.PhysicalAddress, true));
            }
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "style", "display: flex; justify-content: space-between;margin-top:5px");
            builder.OpenComponent<MudIconButton>(31);
            builder.AddComponentParameter(32, "Icon", PreviousPageIcon);
            builder.AddComponentParameter(33, "Size", Size.Small);
            // Bounds are not checked here: on page 1 this asks for page 0, so range handling is
            // left to OnGetList.
            builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => CallOnGetList(ListPage.CurrentPageNumber - 1))));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(35);
            builder.AddComponentParameter(36, "Color", Color.Secondary);
            builder.AddComponentParameter(37, "Style", "font-weight: 500; font-size: 15px");
            builder.AddComponentParameter(38, "ChildContent", (RenderFragment)(content =>
            {
                // Shows, for example, "2/5" for the second of five pages.
                content.AddContent(0, ListPage.CurrentPageNumber);
                content.AddContent(1, "/");
                content.AddContent(2, ListPage.TotalPageNumber);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(39);
            builder.AddComponentParameter(40, "Icon", NextPageIcon);
            builder.AddComponentParameter(41, "Size", Size.Small);
            // Likewise, on the last page this asks for TotalPageNumber + 1.
            builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => CallOnGetList(ListPage.CurrentPageNumber + 1))));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared by both explorer views, so disabling, checked state and toggling behave the same
        /// wherever a site appears; a site shown in both views has the same state in each because
        /// both read SelectedIdList.
        /// </summary>
        private void RenderSiteCheckBox(RenderTreeBuilder builder, int sequence, string siteCode, string style, RenderFragment label)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudCheckBox<bool>>(0);
            builder.AddComponentParameter(1, "Disabled", DisableCheckbox(siteCode));
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Dense", false);
            builder.AddComponentParameter(4, "Value", IsSelected(siteCode));
            builder.AddComponentParameter(5, "Color", Color.Secondary);
            // The lambda captures this call's siteCode, so each checkbox toggles only its own
            // code.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => SetSelected(siteCode, value)));
            builder.AddComponentParameter(7, "Style", style);
            builder.AddComponentParameter(8, "ChildContent", label);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static because it reads only its arguments: chipText goes on a small chip, caption sits
        /// beside it, and the address goes on a line below when showAddress is true.
        /// </summary>
        private static void RenderSiteLabel(RenderTreeBuilder builder, int sequence, string chipText, string caption, string? address, bool showAddress)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            builder.OpenComponent<AlsalioMiniChip>(2);
            builder.AddComponentParameter(3, "Text", chipText);
            builder.CloseComponent();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "display: grid; place-items: center");
            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Color", Color.Secondary);
            builder.AddComponentParameter(8, "Style", "font-weight: 500; font-size: 8px");
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, caption)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            if (showAddress)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "style", "height: 24px; overflow: hidden");
                builder.OpenComponent<MudText>(12);
                builder.AddComponentParameter(13, "Color", Color.Secondary);
                builder.AddComponentParameter(14, "Style", "font-weight: 500; font-size: 8px");
                builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, address)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Seeds the tree roots only while AccountTreeItems is empty, so later parameter updates do
        /// not replace nodes that already hold loaded children; if InitialAccountNodes is empty,
        /// seeding is tried again on the next parameter set.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (AccountTreeItems.Count == 0)
            {
                foreach (var accountNode in InitialAccountNodes)
                {
                    AccountTreeItems.Add(new AccountTreeItemData(accountNode.AccountId, accountNode.AccountNumber, accountNode.SiteCode, accountNode.PhysicalAddress, accountNode.IsHasChild));
                }
            }
        }
        /// <summary>
        /// Null, empty or whitespace codes are never reported as selected.
        /// </summary>
        private bool IsSelected(string item)
        {
            if (!string.IsNullOrWhiteSpace(item)){         
                return SelectedIdList.Contains(item);
            }
            return false;
        }

        /// <summary>
        /// Checking appends the code and unchecking removes its first occurrence; no limit is
        /// checked here, since the cap comes only from DisableCheckbox disabling unchecked boxes.
        /// </summary>
        private void SetSelected(string item, bool isSelected)
        {
            if (isSelected)
            {
                SelectedIdList.Add(item);
            }
            else
            {
                SelectedIdList.Remove(item);
            }
            // The callback is not awaited, so this method returns before the parent's handler
            // finishes.
            OnUpdateSelectedIds.InvokeAsync(SelectedIdList);
        }
        /// <summary>
        /// The argument is unused; CallOnGetList reads _searchString, which the ValueChanged
        /// handler has already set before calling this.
        /// </summary>
        private async void UpdateFilteredItems(string e)
        {
            await CallOnGetList(1);
        }
        /// <summary>
        /// Removes by chip text, which BuildSelectionPanel sets to the site code.
        /// </summary>
        private void Closed(MudChip<string> chip)
        {
            SelectedIdList.Remove(chip.Text);
            OnUpdateSelectedIds.InvokeAsync(SelectedIdList);
        }
        /// <summary>
        /// Emptying the selection also re-enables every checkbox that the limit had disabled.
        /// </summary>
        private void OnClearAll()
        {
            SelectedIdList.Clear();
            OnUpdateSelectedIds.InvokeAsync(SelectedIdList);
        }
        private void HandleCompareSitesClick()
        {
            OnCompareSites.InvokeAsync();
        }
        /// <summary>
        /// Nothing happens when OnGetList is unset, so the lookup button, the pager and search
        /// edits then have no effect.
        /// </summary>
        private async Task CallOnGetList(int pageNum)
        {
            if (OnGetList != null)
            {
                await OnGetList(pageNum, _searchString,_labelQuery);
            }
        }
        private void OnValuesChanged(string value)
        {
            _labelQuery = value;
        }
        /// <summary>
        /// Returns an empty list when OnGetChildAccounts is unset; otherwise it returns whatever
        /// the callback returns.
        /// </summary>
        private async Task<List<AccountNodeViewModel>> CallGetChildAccounts(int? id)
        {
            var result = new List<AccountNodeViewModel>();
            if (OnGetChildAccounts != null)
            {
                result = await OnGetChildAccounts(id);
            }
            return result;
        }
        /// <summary>
        /// A box is disabled when it has no site code, or when the limit is reached and this code
        /// is not selected. Example: with 8 selected, an unselected site is disabled but a selected
        /// one stays enabled so it can be unchecked; with 7 selected, nothing is disabled.
        /// </summary>
        private bool DisableCheckbox(string item)
        {
            return (item == null) || ((SelectedIdList.Count >= _maxIdSelected) && !SelectedIdList.Contains(item));
        }

        /// <summary>
        /// Switching views keeps the selection and the loaded tree; only the rendered panel
        /// changes.
        /// </summary>
        private void SwitchListView(bool isAccountTreeView)
        {
            _isAccountTreeView = isAccountTreeView;
            StateHasChanged();
        }
        /// <summary>
        /// Builds child nodes for the expanded parent from its AccountId, attaches them to the
        /// parent, replacing any earlier set, and returns the same set for ServerData.
        /// </summary>
        private async Task<HashSet<AccountTreeItemData>> LoadServerData(AccountTreeItemData parentNode)
        {
            HashSet<AccountTreeItemData> childTreeItems = new HashSet<AccountTreeItemData>();

            var parentId = parentNode.AccountId;

            var accountLists = await CallGetChildAccounts(parentId);

            foreach (var item in accountLists!)
            {
                childTreeItems.Add(new AccountTreeItemData(item.AccountId, item.AccountNumber, item.SiteCode, item.PhysicalAddress , item.IsHasChild));
            }
            
            // Storing the children on the parent lets the ItemTemplate pass them as Items when the
            // tree re-renders.
            parentNode.TreeItems = childTreeItems;

            return childTreeItems;
        }
        /// <summary>
        /// An empty query returns every label; otherwise it keeps labels that contain the text,
        /// ignoring case, so "nor" matches "North Ridge". The short delay makes the method yield
        /// once before filtering.
        /// </summary>
        private async Task<IEnumerable<string>> SearchLabel(string value)
        {
            await Task.Delay(5);
            if (string.IsNullOrEmpty(value))
            {
                return LabelString;
            }
            return LabelString.Where(x => x.Contains(value, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
