/*
 * Backs an authorized page at /Org/{OrgCode}/Sites that lists an organisation's sites, filters
 * them, and adds or removes site labels. On initialization it sets the breadcrumb and loads the
 * org's site labels, whose names also feed the label search box. The filter group reports its
 * values through FilterValuesChanged, which rebuilds _siteQuery, and OnLookupSites then fetches
 * the sites with that query. When the URL carries Labels query values, OnParametersSetAsync copies
 * them into the filter once and runs the first lookup. Label changes go to the server first, and
 * only on success are they mirrored into the cached _siteItems so the grid refreshes without a
 * reload.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components.Web;
using BraroLio.Common;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Label;
using BraroLio.Portal.Model.Constants;


namespace BraroLio.Portal.Client.Pages.Sites;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/Org/{OrgCode}/Sites")]
public partial class Sites : MenuPageComponentBase
{
    private const string BoltIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M14.69,2.21L4.33,11.49c-0.64,0.58-0.28,1.65,0.58,1.73L13,14l-4.85,6.76c-0.22,0.31-0.19,0.74,0.08,1.01h0 c0.3,0.3,0.77,0.31,1.08,0.02l10.36-9.28c0.64-0.58,0.28-1.65-0.58-1.73L11,10l4.85-6.76c0.22-0.31,0.19-0.74-0.08-1.01l0,0 C15.47,1.93,15,1.92,14.69,2.21z\"/></g>";
    private const string ArrowDownIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";
    private const string CircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2z\"/>";
    private const string MoreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm12 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm-6 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";

    private List<SiteViewModel> _siteItems = new();

    private List<LabelItemDtoSample> _labels = new();
    private List<SiteViewModel> _siteSelected = new();

    private bool _isFirstLoad = true;

    /// <summary>
    /// Loads the label list once and copies its names into the static _labelString array that
    /// SearchLabel reads, so label suggestions are empty until this finishes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
        {
            new("Home", $"/Org/{AppNotifier?.CurrentOrgCode}/Home"),
            new("Sites", null, disabled: true)
        });
        
        _labels = await GetLabels();
        
        _labelString = _labels.Select(label => label.Name).ToArray();

    }

    private bool _isInitializing;

    private AlsalioGridFilterGroup _alsalioGridFilterGroupRef;

    /// <summary>
    /// The pre-filtered first lookup runs only when all of these hold: it is the first load, the
    /// filter group reference is set, no run is in progress, and the query string has at least one
    /// label. _isInitializing blocks a second run while the awaits below are pending. _isFirstLoad
    /// then stops it from running again.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_isFirstLoad && _alsalioGridFilterGroupRef != null && !_isInitializing && Labels != null && Labels.Any())
        {
            _isInitializing = true;
            await Task.Delay(100);
            _alsalioGridFilterGroupRef?.SetListValues("Labels", new List<string>(Labels));
            await Task.Delay(100);
            OnLookupSites();
            _isFirstLoad = false;
            _isInitializing = false;

        }
    }

    /// <summary>
    /// Returns an empty list without a server call when OrgCode is null. Otherwise it maps each
    /// "Site" label from the service into a LabelItemDtoSample holding its name, colour and
    /// description.
    /// </summary>
    private async Task<List<LabelItemDtoSample>> GetLabels()
    {
        if (OrgCode == null)
        {
            return new List<LabelItemDtoSample>();
        }

        var result = await PortalService.Org[OrgCode].Label["Site"].ListAsync();
        return result.Items.Select(item => new LabelItemDtoSample
        {
            Color = item.LabelColor,
            Name = item.LabelName,
            Description = item.LabelDescription,
        }).ToList();
    }

    /// <summary>
    /// Being async void, callers cannot await it. Any failure inside the try shows the error
    /// snackbar instead of reaching the caller.
    /// </summary>
    private async void AddLabelToSites(string labelName, string[] sites)
    {
        if (OrgCode == null)
        {
            return;
        }

        try
        {
            Console.WriteLine(labelName);
            await PortalService.Org[OrgCode].Label["Site"][labelName].AddLabelToEntities(sites);
            SnackBar.ShowSnackBar("Label Assigned Successfully", MudBlazor.Severity.Success);
            // The local copy is changed only after the server call succeeds, so the grid never
            // shows a label the server rejected.
            UpdateSiteItemsLabel(labelName, sites, LabelActionType.Add);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            SnackBar.ShowSnackBar("Failed to assign the label to the site", MudBlazor.Severity.Error);
        }
    }
    
    private async void RemoveLabelFromSites(string labelName, string[] sites)
    {
        if (OrgCode == null)
        {
            return;
        }

        try
        {
            Console.WriteLine(labelName);
            await PortalService.Org[OrgCode].Label["Site"][labelName].RemoveLabelFromEntities(sites);
            SnackBar.ShowSnackBar("Label Removed Successfully", MudBlazor.Severity.Success);
            UpdateSiteItemsLabel(labelName, sites, LabelActionType.Remove);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            SnackBar.ShowSnackBar("Failed to remove the label from  sites", MudBlazor.Severity.Error);
        }

    }

    /// <summary>
    /// Expects every code in sites to be present in _siteItems, and for Add expects labelName to be
    /// in _labels, because both lookups use FirstOrDefault and the results are dereferenced
    /// directly. Remove drops every label with that name from each site. Add appends one copy built
    /// from the cached label definition. StateHasChanged runs once after all sites are updated.
    /// </summary>
    private void UpdateSiteItemsLabel(string labelName, string[] sites, LabelActionType action)
    {
        foreach (var siteCode in sites)
        {
            var site = _siteItems.FirstOrDefault(item => item.SiteCode == siteCode);
            var label = _labels.FirstOrDefault(label => label.Name == labelName);
            if (action == LabelActionType.Remove)
            {
                site.Labels.RemoveAll(label => label.LabelName == labelName);

            }
            else if (action == LabelActionType.Add)
            {
                site.Labels.Add(new LabelItemDto()
                {
                    LabelEntityTypeName = "Site",
                    LabelName = label.Name,
                    LabelDescription = label.Description,
                    LabelColor = label.Color
                });

            }

        }
        StateHasChanged();
    }


    private async Task<List<SiteViewModel>> GetSiteItems()
    {
        if (OrgCode == null)
        {
            return new List<SiteViewModel>();
        }

        // Uses whatever _siteQuery was last built from the filter values, or the default page-1
        // query before any filter change.
        var result = await PortalService.Org[OrgCode].Site.ListAsync(_siteQuery);

        var items = new List<SiteViewModel>();
        if (result.TotalCount != 0)
        {
            items = result.Items.Select(r => r.ToSiteViewModel()).ToList();
        }

        // Clearing _isFirstLoad here means any successful lookup also disables the query-string
        // initialization in OnParametersSetAsync.
        _isFirstLoad = false;
        return items;
    }

    private string GetSiteUrl(SiteViewModel siteViewModel)
    {
        // For example, OrgCode "A1" and SiteCode "S9" give "/Org/A1/Site/S9".
        return $"/Org/{OrgCode}/Site/{siteViewModel.SiteCode}";
    }
    
    private string GetAccountUrl(SiteViewModel siteViewModel)
    {
        return $"/Org/{OrgCode}/Account/{siteViewModel.AccountNumber}";
    }

    private Task GoToLabels()
    {
        NavManager?.NavigateTo($"/Org/{OrgCode}/Labels/Site");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Starts at page 1 with Options.MaxPageSize so the grid asks for as many rows as allowed in
    /// one request.
    /// </summary>
    private SiteQueryDto _siteQuery = new()
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize,
    };

    /// <summary>
    /// Each Label doubles as the dictionary key that ToSiteQueryDto reads, so renaming one here
    /// breaks the query mapping. The ValuesChanged callbacks only log, and the query is built from
    /// FilterValuesChanged instead.
    /// </summary>
    private List<AlsalioGridFilterItem> FilterItems { get; set; } = new()
    {
        new AlsalioGridFilterItem()
        {
            FilterType = AlsalioGridFilterType.Input,
            Label = "Search",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Search: " + value);
                return Task.CompletedTask;
            },
            Width = 3,
            BreakLine = true
        },
        new AlsalioGridFilterItem()
        {
            FilterType = AlsalioGridFilterType.Select,
            Label = "Life Support",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Life Support: " + value);
                return Task.CompletedTask;
            },
            Width = 3,
            GridStyle = "padding:12px 12px 0 12px",
            DataList = new List<string>()
            {
                "Yes",
                "No"
            },
        },
        new AlsalioGridFilterItem()
        {
            FilterType = AlsalioGridFilterType.Input,
            Label = "Network",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Network: " + value);
                return Task.CompletedTask;
            },
            GridStyle = "padding:12px 12px 0 12px",
            Width = 3
        },
        new AlsalioGridFilterItem()
        {
            FilterType = AlsalioGridFilterType.MultiSelectAutoComplete,
            SpaceAhead = 6,
            Label = "Labels",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Labels: " + value);
                return Task.CompletedTask;
            },
            GridStyle = "padding:0 12px 12px 12px",
            SearchMethod = SearchLabel,
            Width = 6
        }
    };

    /// <summary>
    /// Static, so one array is shared by every instance of this page, and each initialization
    /// replaces it.
    /// </summary>
    private static string[] _labelString = [];

    private void OnSelectedItemsChanged(IEnumerable<SiteViewModel> items)
    {
        _siteSelected = items.ToList();
    }

    /// <summary>
    /// Only stores the new query. No fetch happens until OnLookupSites runs.
    /// </summary>
    private void FilterValuesChanged(Dictionary<string, string> values)
    {
        _siteQuery = ToSiteQueryDto(values);
    }

    /// <summary>
    /// async void, so callers continue before the sites arrive. Failures show an error snackbar and
    /// leave the previous _siteItems in place.
    /// </summary>
    private async void OnLookupSites()
    {
        try
        {
            _siteItems = await GetSiteItems();
            StateHasChanged();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            SnackBar.ShowSnackBar("Failed to load the sites", MudBlazor.Severity.Error);
        }
    }
    
    /// <summary>
    /// Indexes the dictionary directly, so it must contain all four keys, "Search", "Life Support",
    /// "Network" and "Labels", even when a value is null. A missing key throws. Each null value
    /// leaves that field unset, and paging is reset to page 1.
    /// </summary>
    private SiteQueryDto ToSiteQueryDto(Dictionary<string, string> filterItems)
    {
        var value = new SiteQueryDto()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
        };

        if (filterItems["Search"] != null)
        {
            value.Search = filterItems["Search"];
        }

        if (filterItems["Life Support"] != null)
        {
            // "Yes" in the filter selects life-support sites, as the grid shows them.
            value.LifeSupport = filterItems["Life Support"] == "Yes";
        }

        if (filterItems["Network"] != null)
        {
            value.Network = filterItems["Network"];
        }

        if (filterItems["Labels"] != null)
        {
            // Only one label value is passed on, wrapped in a single-element array.
            value.Labels = [filterItems["Labels"]];
        }

        return value;
    }

    /// <summary>
    /// A null or empty input returns every label name. Otherwise it does a case-insensitive
    /// substring match, so "ho" matches "Home" and "Photos".
    /// </summary>
    private static async Task<IEnumerable<string>> SearchLabel(string value)
    {
        await Task.Delay(5);
        if (string.IsNullOrEmpty(value))
        {
            return _labelString;
        }
        return _labelString.Where(x => x.Contains(value, StringComparison.InvariantCultureIgnoreCase));
    }

    [Inject] public ISnackbar SnackBar { get; set; }

    /// <summary>
    /// Bound from repeated query keys, so ?Labels=a&amp;Labels=b gives ["a", "b"], which
    /// OnParametersSetAsync pushes into the Labels filter.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "Labels")] 
    public string[] Labels { get; set; }
}
