/*
 * Code-behind for an organization's site list page, showing sites in a server-paged grid filtered
 * by life support and network. OnInitializedAsync sets the breadcrumb and hands GetTableDataAsync
 * to the grid as its data source. The grid passes its table state and current filter items, which
 * become a site query to the portal service. The filter handlers add or remove typed filter items
 * on the grid page, then reload it. Each item carries a callback that clears the matching filter
 * control.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Model;
using static MudBlazor.CategoryTypes;

namespace BraroLio.Portal.Client.Pages.Sites
{
    [Authorize]
    [Layout(typeof(MenuLayout))]
    [Route("/Org/{OrgCode}/SitesDeprecated")]
    public partial class SitesDeprecated : MenuPageComponentBase
    {
        /// <summary>
        /// Built in OnInitializedAsync; the grid fetches rows through its ServerDataApiAsync.
        /// </summary>
        private AlsalioGridPageParameters<SiteViewModel> _gridPageParameters;
        private AlsalioGridPage<SiteViewModel> _alsalioGridPage;
        /// <summary>
        /// The two filter controls reached only through the clear callbacks; each call goes through
        /// ?. so an unset field yields a null task.
        /// </summary>
        private AlsalioGridFilter _alsalioGridFilterLifeSupport;
        private AlsalioGridFilter _alsalioGridFilterNetwork;


        /// <summary>
        /// Bound from the query string, so repeating the key, as in ?Labels=a&amp;Labels=b, fills
        /// two entries.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "Labels")]
        public string[] Labels { get; set; }

        protected override async Task OnInitializedAsync()
        {
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>()
            {
                new BreadcrumbItem("Home", href: "/Org/" + AppNotifier?.CurrentOrgCode + "/Home"),
                new BreadcrumbItem("Sites", href: null, disabled: true),
            });

            // Set before base initialization so the grid has a data source when it first loads.
            _gridPageParameters = new AlsalioGridPageParameters<SiteViewModel>()
            {
                ServerDataApiAsync = GetTableDataAsync,
            };
            await base.OnInitializedAsync();
        }

        private async Task<TableData<SiteViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            // Without an org code an empty page is returned and the service is not called.
            if (string.IsNullOrWhiteSpace(OrgCode))
            {
                return new TableData<SiteViewModel>();
            }

            // Filter items and table state, such as paging and sort, are combined into one query.
            var result = await PortalService?.Org[OrgCode].Site.ListAsync(filterItems.ToSiteQueryDto(state));

            // The view is re-rendered only when the returned page holds at least one site.
            if (result.Items.Select(r => r.ToSiteViewModel()).Any())
            {
                StateHasChanged();
            }

            // TotalItems is the overall match count rather than this page's size, e.g. 10 items
            // with TotalCount 45, so the grid can page further.
            return new TableData<SiteViewModel>()
            {
                Items = result.Items.Select(r => r.ToSiteViewModel()).ToList(),
                TotalItems = result.TotalCount,
            };
        }

        private Task GoToDetails(string siteCode)
        {
            // A blank site code ends here with a null task and no navigation.
            if (string.IsNullOrWhiteSpace(siteCode))
            {
                return null;
            }
            // For example, OrgCode "A1" and siteCode "S9" go to "/Org/A1/Site/S9".
            NavManager?.NavigateTo("/Org/" + OrgCode + "/Site/" + siteCode);
            return Task.CompletedTask;
        }

        private string GetSiteUrl(SiteViewModel siteViewModel)
        {
            return "/Org/" + OrgCode + "/Site/" + siteViewModel.SiteCode;
        }

        private string GetAccountUrl(SiteViewModel siteViewModel)
        {
            return "/Org/" + OrgCode + "/Account/" + siteViewModel.AccountNumber;
        }

        private Task GoToSiteDetails(SiteViewModel site)
        {
            return GoToDetails(site.SiteCode);
        }

        #region Event Handler

        /// <summary>
        /// A blank value drops the "LifeSupport" filter item; any other value replaces it with a
        /// single-value item.
        /// </summary>
        private Task OnFilterValueChanged_LifeSupport(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _alsalioGridPage?.RemoveFilterItem("LifeSupport");
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string>() { value },
                    Type = "LifeSupport",
                    ClearFilterItem = ClearFilterItem_LifeSupport
                });
            }
            // Reloads after either branch so rows match the new filters.
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }

        public Task ClearFilterItem_LifeSupport()
        {
            return _alsalioGridFilterLifeSupport?.ClearFilterItem();
        }

        /// <summary>
        /// Same flow as the life support handler, keyed by "Network".
        /// </summary>
        private Task OnFilterValueChanged_Network(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _alsalioGridPage?.RemoveFilterItem("Network");
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string>() { value },
                    Type = "Network",
                    ClearFilterItem = ClearFilterItem_Network
                });
            }
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }

        public Task ClearFilterItem_Network()
        {
            return _alsalioGridFilterNetwork?.ClearFilterItem();
        }

        private Task GoToLabels()
        {
            NavManager?.NavigateTo("/Org/" + OrgCode + "/Labels/Sites");
            return Task.CompletedTask;
        }

        #endregion
    }
}
