/*
 * Loads an organisation's resources, arranges them into a tree by parent id and shows the grants
 * of the selected node. Initialisation awaits the cascaded OrgService and fills the flat
 * _resources list. It then builds _treeviewResources from that list, picks the first root and
 * fetches its grants. Searching rebuilds the tree from the same list before trimming it, so
 * clearing the search restores the full tree. Selecting a node or toggling activation calls the
 * API for that node's ResourceId.
 */
using BraroLio.Portal.Client.ViewModel.Grant;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Resources;

[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
[Route("/Org/{OrgCode}/Resources")]
public partial class Resources : ComponentBase
{
    private bool _isLoading;
    private bool _isProcessing = false;

    private OrgService? _orgService;

    private string? _searchText = string.Empty;


    /// <summary>
    /// Flat list as returned by the service; the tree and every search are rebuilt from it.
    /// </summary>
    private List<ResourceItemDto> _resources = [];

    private HashSet<TreeItemData> _treeviewResources = [];
    private List<GrantViewModel> _groupGrantList = [];
    private TreeItemData? _SelectedValue = null;

    /// <summary>
    /// One query reused for every grant fetch: always page 1 with Options.MaxPageSize, so each
    /// fetch asks for a single page of that size.
    /// </summary>
    public GrantQueryDto?  _grantQuery = new GrantQueryDto
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize
    };

    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }

    [Parameter]
    public required string OrgCode { get; set; }

    [Inject] public ISnackbar SnackBar { get; set; }

    protected override async Task OnInitializedAsync()
    {
        if (OrgServiceProvider == null)
        {
            // Without a cascaded provider nothing loads and the base initialiser is not called.
            return;
        }
        _orgService = await OrgServiceProvider;

        _isLoading = true;
        await GetAllResource();
        BuildTreeViewModel();
        if(_treeviewResources!= null && _treeviewResources.Count > 0)
            _SelectedValue = _treeviewResources.FirstOrDefault();
        _isLoading = false;
        Console.WriteLine($"{_isLoading} {_isProcessing}");
        // Grants are fetched only after loading clears, using the node chosen above.
        if (_SelectedValue != null) _groupGrantList = await FetchGrantsList(_grantQuery);
     
        await base.OnInitializedAsync();
    }

    private async Task GetAllResource()
    {
        if (_orgService is null) return;
        var total = 0;
        // With total fixed at 0 the condition is false after the first pass, so a single
        // GetResources call fills the list.
        do
        {
            var res = await _orgService.GetResources();

            if (res?.Items != null)
            {
                _resources.AddRange(res.Items);
            }
        } while (total > _resources.Count);
    }

    private void BuildTreeViewModel()
    {
        // A fresh set replaces any trimmed tree left by a search.
        _treeviewResources = new HashSet<TreeItemData>();
        foreach ( var res in _resources)
        {
            // Only resources with no parent become roots; AddChildNodes attaches everything below
            // them.
            if (res.ParentResourceId == null)
            {
                var parent = new TreeItemData(res.ResourceName ?? "",Icons.Material.Filled.People,null,true){Source = res};
                parent.IsExpanded = true;
                AddChildNodes(parent, _resources);
                _treeviewResources.Add(parent);
            }
        }
    }

    /// <summary>
    /// Recursively attaches every resource whose ParentResourceId equals this node's ResourceId.
    /// CanExpand turns true only when at least one child is found.
    /// </summary>
    private void AddChildNodes(TreeItemData parent, List<ResourceItemDto> resources)
    {
        var id = parent.Source.ResourceId;
        foreach (var res in resources)
        {
            if (res.ParentResourceId == id)
            {
                var child = new TreeItemData(res.ResourceName ?? "", Icons.Material.Filled.People, null, true){Source = res};
                parent.TreeItems.Add(child);
                parent.CanExpand = true;
                AddChildNodes(child, resources);
            }
        }
    }

    /// <summary>
    /// MudTreeView takes its nodes wrapped in its own item type; the page's nodes stay the values.
    /// </summary>
    private static IReadOnlyCollection<MudBlazor.TreeItemData<TreeItemData>> ToMudItems(IEnumerable<TreeItemData> items) =>
        items.Select(i => new MudBlazor.TreeItemData<TreeItemData> { Value = i }).ToList();

    private async Task NodeSelected(TreeItemData selected)
    {
        _SelectedValue = selected;
        // A node with a null or empty name keeps the previous grant list instead of fetching.
        if (!string.IsNullOrEmpty(_SelectedValue?.Source?.ResourceName))                
            _groupGrantList = await FetchGrantsList(_grantQuery);

    }

    private void DoSearch(string e)
    {
        _searchText = e;
        if (string.IsNullOrEmpty(e))
        {
            BuildTreeViewModel();
            return;
        }
        BuildTreeViewModel();
        var result = new HashSet<TreeItemData>();
        foreach (var res in _treeviewResources)
        {
            // The same result set is passed for every root, so matches from all roots accumulate
            // in it and the last assignment holds them all.
            _treeviewResources = TrimTree(result, res, e);
            StateHasChanged();
        }     
    }

    /// <summary>
    /// Returns the pieces of a subtree that match. A matching node is kept whole with its subtree.
    /// Otherwise each matching child is lifted straight into result, and a non-matching child with
    /// matching descendants is copied with only those descendants. Example: root "Org" with child
    /// "Finance", search "fin": Org fails, Finance matches, so Finance is added at top level and
    /// Org is dropped.
    /// </summary>
    private HashSet<TreeItemData> TrimTree(HashSet<TreeItemData> result, TreeItemData parent, string search)
    {
        // A node whose ResourceName is null is treated as having an empty name, matching the
        // "" the tree builder passes for the title.
        if ((parent.Source.ResourceName ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
        {
            parent.IsExpanded = true;
            result.Add(parent);
        }
        else
        {
            foreach (var child in parent.TreeItems)
            {
                if ((child.Source.ResourceName ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(child);
                }
                else
                {
                    var newResult = TrimTree(new HashSet<TreeItemData>(),child, search);
                    if (!newResult.Any()) continue;
                    var included = result.Select(rs => rs.Source.ResourceId).ToList();
                    // Skips the copy when the child's parent is already in result; a null parent
                    // id is compared as 0.
                    if (included.Contains(child.Source.ParentResourceId??0))
                        continue;
                    // A copy is built so the original node keeps its full child list for later
                    // rebuilds.
                    var tree = new TreeItemData(child.Title, child.Icon, child.Number,child.CanExpand)
                    {
                        IconColor = child.IconColor,
                        IsExpanded = true,
                        Source = child.Source,
                        TreeItems = newResult
                    };
                    result.Add(tree);
                }
            }
        }
        return result;
    }

    private async Task<List<GrantViewModel>> FetchGrantsList(GrantQueryDto? queryDto = null)
    {
        // No service or no selection gives an empty list rather than an error.
        if (_orgService is null || _SelectedValue is null)
            return new List<GrantViewModel>();

        try
        {
          var selected = _SelectedValue.Source.ResourceId;
        
          return (await _orgService.Api.Resource[selected].Grants.ListAsync(queryDto)).Items
                                      .Select(grantItem => new GrantViewModel
                                        {
                                            ResourceName = grantItem.ResourceName,
                                            GrantId = grantItem.GrantId,
                                            OrgId = grantItem.OrgId,
                                            Permission = grantItem.Permission,
                                            ResourceId = grantItem.ResourceId,
                                            GroupId = grantItem.GroupId,
                                            GroupName = grantItem.GroupName
                                        })
                                      .ToList();
           
        }
        catch (Exception)
        {
            // Any API failure is shown to the user and ends in the same empty list.
            ShowSnackBar("Error fetching resource grants list", Severity.Error, "mud-snackbar-location-top-center");
        }
        return new List<GrantViewModel>();
    }

    private void ShowSnackBar(string message, Severity type, string position = "mud-snackbar-location-top-center")
    {
        if (SnackBar != null)
        {
            // Existing messages are cleared first so only this one is visible.
            SnackBar.Clear();
            SnackBar.Configuration.PositionClass = position;
            SnackBar.Add(message, type);
        }
        
        // Re-renders even when no snackbar service was injected.
        StateHasChanged();
    }

    private async Task OnActivationChanged(bool isChecked)
    {
        if (_orgService is not null && _SelectedValue is not null) {
            await _orgService.Api.Resource[_SelectedValue.Source.ResourceId].UpdateOrgResourceAsync(isChecked);
            // Forces a reload so later GetResources calls reflect the changed activation.
            await _orgService.GetResources(isForceReload: true);
        }
    }

    /// <summary>
    /// Read-only view over a ResourceItemDto; Id and ResourceName come straight from Source.
    /// </summary>
    public class ResourceModel{
        public int Id => Source.ResourceId;
        public string? ResourceName => Source.ResourceName;
        public ResourceItemDto Source { get; set; } = new ResourceItemDto();
    }
}
