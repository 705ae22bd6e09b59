/*
 * Shows admins a paged list of replication activities, fetched from the portal API and narrowed by
 * a group of filters. After the first render, the first page is loaded once. The filter group
 * reports its values as a label-keyed dictionary, which ToActivityQueryDto turns into a new query
 * for the next lookup or load-more. Load-more appends the following page while the query is
 * unchanged, and restarts from page 1 after a filter change. Org and remote table choices live in
 * static lists that initialization refills in place, so the filter definitions keep seeing the
 * same list objects.
 */
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Linq.Expressions;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    public partial class ReplicationActivitiesTab : MenuPageComponentBase
    {
        /// <summary>
        /// Read only in OnInitializedAsync, where its items are copied into the static
        /// _remoteTableList used as the Remote Table Name choices.
        /// </summary>
        [Parameter, EditorRequired]
        public List<string> RemoteTableList { get; set; } = new List<string>();

        private AlsalioFilterGroup _alsalioFilterGroupRef = null!;

        private List<ReplicationActivityViewModel> activities = [];
        /// <summary>
        /// The query sent to the API. FilterValuesChanged replaces it wholesale, and the fetch
        /// methods change only its PageNum.
        /// </summary>
        private ReplicationActivityDataQueryDto _ActivityQuery = new() { PageSize = Options.MaxPageSize };

        private bool _showLoadMore;

        private OrgService _orgService = null!;

        private bool _loading;
        /// <summary>
        /// _totalPage and _currentPage come from the last response, not the request, and load-more
        /// builds the next page number from _currentPage.
        /// </summary>
        private int _totalPage;
        private int _currentPage;

        private List<ReplicationActivityViewModel> _activitySelected = new();

        /// <summary>
        /// Keeps OnAfterRenderAsync from calling the API again after every render when the first
        /// fetch returned no rows.
        /// </summary>
        private bool _fetchedData = false;
        private bool _isFirstLoad = true;
        /// <summary>
        /// Set by FilterValuesChanged and cleared by OnLookupActivities. While it is set, load-more
        /// restarts from page 1 instead of appending.
        /// </summary>
        private bool _queryChanged;


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Without the org service there is no login to read, so the filter choice lists are
            // left as they were.
            if (OrgServiceProvider is null)
            {
                return;
            }

            _orgService = await OrgServiceProvider;

            if (_orgService is not null)
            {
                var login = _orgService.UserDataDto;

                // Org choices come from the cached login data of the current user.
                var loginData = await AlsalioPortalService.MemoryCacheApi.MyLoginData(login.LoginId.ToString(), false);

                // Cleared and refilled in place rather than reassigned, because FilterItems took
                // these same list objects as DataList when the component was built.
                _orgList.Clear();
                // Distinct runs on the org entries before their codes are taken.
                _orgList.AddRange(loginData.Orgs.Distinct().Select(x => x.OrgCode).ToList());
                _remoteTableList.Clear();
                _remoteTableList.AddRange(RemoteTableList);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Runs after every render but fetches only until one fetch has completed. For example, if
        /// page 1 returns no rows, activities stays empty but _fetchedData is true, so later
        /// renders make no further calls.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (activities.Count == 0 && !_fetchedData)
            {
                _loading = true;
                _ActivityQuery.PageNum = 1;
                activities.Clear();
                activities = await GetActivitiesItems();
                _loading = false;
                _fetchedData = true;
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Starts the list over from page 1 with the current query and clears the filter-change
        /// flag. Being async void, nothing awaits it, including the call in OnLoadMoreActivities.
        /// </summary>
        private async void OnLookupActivities()
        {
            _queryChanged = false;
            _loading = true;
            _ActivityQuery.PageNum = 1;
            activities.Clear();
            activities = await GetActivitiesItems();
            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Fetches the page named by _ActivityQuery.PageNum and sets the paging state from the
        /// response. For example, TotalPages 3 with PageNum 2 keeps load-more shown, while PageNum
        /// 3 hides it. Callers decide whether the returned rows replace or extend the list.
        /// </summary>
        private async Task<List<ReplicationActivityViewModel>> GetActivitiesItems()
        {
            _loading = true;
            var activityResult = await AlsalioPortalService.Api.Core.ReplicationActivityNode.ListAsync(_ActivityQuery);
            _totalPage = activityResult.TotalPages;
            _currentPage = activityResult.PageNum;
            _showLoadMore = !(_totalPage == _currentPage);

            List<ReplicationActivityViewModel> returnValue = [];

            foreach (var item in activityResult.Items)
            {
                // Each API item becomes a view model through an explicit cast.
                returnValue.Add((ReplicationActivityViewModel)item);
            }

            _loading = false;
            _isFirstLoad = false;
            // Re-renders so the paging and loading flags show before the caller stores the rows.
            StateHasChanged();

            return returnValue;
        }

        /// <summary>
        /// Only records the new query; nothing is fetched until a lookup or load-more. The built
        /// query always starts at page 1 with the maximum page size.
        /// </summary>
        private async Task FilterValuesChanged(Dictionary<string, string> values)
        {
            _ActivityQuery = ToActivityQueryDto(values);
            _queryChanged = true;

            await Task.CompletedTask;
        }

        private void OnSelectedItemsChanged(IEnumerable<ReplicationActivityViewModel> items)
        {
            // Takes a new list of the selected rows rather than keeping the passed sequence.
            _activitySelected = [.. items];
        }

        private async void OnLoadMoreActivities()
        {
            // After a filter change the rows no longer match the query, so start again from page 1.
            if (_queryChanged)
            {
                OnLookupActivities();
                return;
            }
            _loading = true;
            // For example, after page 2 has loaded, _currentPage is 2, so page 3 is requested and
            // its rows are appended after the existing ones.
            _ActivityQuery.PageNum = _currentPage + 1;
            activities = [.. activities, .. await GetActivitiesItems()];
            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Each Label is also the key ToActivityQueryDto reads from the filter group's values, so
        /// renaming a label needs the matching change there. The ValuesChanged callbacks only write
        /// to the console; the query is built from the whole dictionary in FilterValuesChanged.
        /// </summary>
        private List<AlsalioFilterItem> FilterItems { get; set; } = [
            new () {
                FilterType = AlsalioFilterType.Select,
                Label = "Org",
                GridStyle = "padding:10px 10px 0 10px",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Org: " + value);
                    return Task.CompletedTask;
                },
                DataList = _orgList,
                Width = 1
            },
            new () {
                FilterType = AlsalioFilterType.Select,
                Label = "Status",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Status: " + value);
                    return Task.CompletedTask;
                },
                GridStyle = "padding:10px 10px 0 10px",
                DataList = [.. Enum.GetValues<ReplicationActivityStatuses>().Select(x => x.ToString().AddSpacesBeforeCapitals())],
                Width = 1
            },

            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = "Type",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Type: " + value);
                    return Task.CompletedTask;
                },
                Width = 1,
                GridStyle = "padding:10px 10px 0 10px",
                DataList = [.. Enum.GetValues<ReplicationNodeTypes>().Select(x => x.ToString().AddSpacesBeforeCapitals())]
            },

            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = "Parent Type",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Parent Type: " + value);
                    return Task.CompletedTask;
                },
                Width = 2,
                GridStyle = "padding:10px 10px 0 10px",
                DataList = [.. Enum.GetValues<ReplicationNodeTypes>().Select(x => x.ToString().AddSpacesBeforeCapitals())]
            },

            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = "Parent Entity",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Parent Entity: " + value);
                    return Task.CompletedTask;
                },
                Width = 2,
                GridStyle = "padding:10px 10px 0 10px",
                DataList = [.. Enum.GetValues<ReplicationEntityTypes>().Select(x => x.ToString().AddSpacesBeforeCapitals())]
            },

            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = "Remote Table Name",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Remote Table Name: " + value);
                    return Task.CompletedTask;
                },
                GridStyle = "padding:10px 10px 0 10px",
                Width = 2,
                DataList = _remoteTableList
            },

            new()
            {
                FilterType = AlsalioFilterType.Text,
                Label = "Remote Key",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Remote Key: " + value);
                    return Task.CompletedTask;
                },
                GridStyle = "padding:10px 10px 0 10px",
                Width = 1
            },

            new()
            {
                FilterType = AlsalioFilterType.Text,
                Label = "Error Message Contains",
                ValuesChanged = (string value) =>
                {
                    Console.WriteLine("Error Message: " + value);
                    return Task.CompletedTask;
                },
                GridStyle = "padding:10px 10px 0 10px",
                Width = 2
            }
        ];


        /// <summary>
        /// Static, so every instance of this tab shares these lists and each initialization
        /// overwrites their contents. Static initialization runs before any instance field
        /// initializer, which lets FilterItems reference them.
        /// </summary>
        private static List<string> _orgList { get; set; } = [];
        public static List<string> _remoteTableList { get; set; } = [];

        /// <summary>
        /// Maps the filter group's label-keyed values onto a fresh query. Every label read below
        /// must be present as a key, because the dictionary indexer throws KeyNotFoundException for
        /// a missing one. A null value leaves that criterion unset.
        /// </summary>
        private ReplicationActivityDataQueryDto ToActivityQueryDto(Dictionary<string, string> filterItems)
        {
            var returnValue = new ReplicationActivityDataQueryDto
            {
                PageNum = 1,
                PageSize = Options.MaxPageSize,
            };

            if (filterItems["Org"] is not null)
            {
                returnValue.Org = filterItems["Org"];
            }

            if (filterItems["Status"] is not null)
            {
                // Spaces are removed to match the enum name. Text that does not parse leaves
                // Status unset instead of failing.
                var isStatus = Enum.TryParse(filterItems["Status"].Replace(" ", ""), out ReplicationActivityStatuses status);

                if (isStatus)
                {
                    returnValue.Status = status;
                }
            }

            if (filterItems["Type"] is not null)
            {
                var isNodeType = Enum.TryParse(filterItems["Type"].Replace(" ", ""), out ReplicationNodeTypes nodeType);

                if (isNodeType)
                {
                    returnValue.NodeType = nodeType;
                }
            }

            if (filterItems["Parent Type"] is not null)
            {
                // Uses the same node type enum as Type but fills a separate field.
                var isParentNodeType = Enum.TryParse(filterItems["Parent Type"].Replace(" ", ""), out ReplicationNodeTypes parentNodeType);

                if (isParentNodeType)
                {
                    returnValue.ParentNodeType = parentNodeType;
                }
            }

            if (filterItems["Parent Entity"] is not null)
            {
                var isParentEntityType = Enum.TryParse(filterItems["Parent Entity"].Replace(" ", ""), out ReplicationEntityTypes parentEntityType);

                if (isParentEntityType)
                {
                    returnValue.ParentEntityType = parentEntityType;
                }
            }

            if (filterItems["Remote Table Name"] is not null)
            {
                // Text values are copied as given, so an empty string still sets the field; only
                // null skips it.
                returnValue.RemoteTableName = filterItems["Remote Table Name"];
            }

            if (filterItems["Remote Key"] is not null)
            {
                returnValue.RemoteKey = filterItems["Remote Key"];
            }

            if (filterItems["Error Message Contains"] is not null)
            {
                returnValue.ErrorMessage = filterItems["Error Message Contains"];
            }

            return returnValue;
        }
    }
}
