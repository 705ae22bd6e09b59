using MudBlazor;

using Plotly.Blazor;
using Plotly.Blazor.Traces;
using Plotly.Blazor.LayoutLib;

using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Replication;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model.Interface;
using Microsoft.AspNetCore.Authorization;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs
{
    [Authorize]
    public partial class ReplicationSummaryTab
    {
        [Inject] private AlsalioPortalService PortalService { get; set; } = null!;
        [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }
        [CascadingParameter] public ClientConfig ClientConfig { get; set; } = null!;
        private List<ReplicationNodeSummaryViewModel> nodeSummary = new();
        private List<ReplicationNodeSummaryViewModel> activitySummary = new();
        private List<LogViewModel> logEntries = new();
        private List<ReplicationFailedNodeViewModel> errorEntries = new();

        private List<ChartSeries> nodeSeries = new();
        private List<ChartSeries> activitySeries = new();

        private string[] nodeChartLabels = new[] { "NoData" };
        private string[] activityChartLabels = new[] { "NoData" };

        private OrgService? _orgService = null;
        private bool _nodeSummaryLoading = false;
        private bool _activitySummaryLoading = false;
        private Task? _activitySummaryLoad;

        /// <summary>
        /// ClientConfig must be cascaded before first render, because this getter dereferences it
        /// without a null check.
        /// </summary>
        protected object[] _colorArray => ClientConfig.ComponentColorPalette;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // With no cascaded OrgService, _orgService stays null; nothing in this class reads it
            // yet.
            if (OrgServiceProvider == null) return;
            _orgService = await OrgServiceProvider;
        }

        protected override async Task OnParametersSetAsync()
        {
            // this is auto rerun when a cascading value changes, so we can use it to trigger the load of data after the cascading values are available
            _nodeSummaryLoading = true;
            // Both flags are set before the awaits in OnAfterRenderAsync, so the render that
            // follows shows spinners in place of the two charts until each load finishes.
            _activitySummaryLoading = true;
            await base.OnParametersSetAsync();

        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // this the initial render, so we can do an async init that isn't allowed in OnInitializedAsync
            // this can used to "initialize" the component
            // we need this because OnParametersSetAsync appears to be run mutliple times and can load two entries 
            if (_nodeSummaryLoading)
            {
                await GetNodeSummary();
                _nodeSummaryLoading = false;
                // we need do a StateHasChanged() to refresh the UI when we get asynchronous data
                StateHasChanged();
            }
            // The activity summary loads after the node summary finishes, so its spinner can outlast
            // the node chart's. The node summary's StateHasChanged runs this method again while the
            // load is under way: both calls await the one load, so its rows are added once.
            if (_activitySummaryLoading)
            {
                await (_activitySummaryLoad ??= GetActivitySummary());
                _activitySummaryLoading = false;
                // we need do a StateHasChanged() to refresh the UI when we get asynchronous data
                StateHasChanged();
            }

            // Failed nodes load once per component instance, on the first render only, and are not
            // reloaded when parameters change.
            if (firstRender)
            {
                await GetErrorNodes();
                StateHasChanged();
            }
        }

        protected async Task GetNodeSummary()
        {
            var fetcher = PortalService.Api.Core.ReplicationJobNode;

            var query = new ReplicationSummaryQueryDto();
            // One page of up to 1000 rows; anything beyond is not shown in the grid or chart.
            query.PageSize = Options.MaxPageSize; // Fetch a large number of items for summary

            var response = await fetcher.GetReplicationJobNodeSummary(query);
            nodeSummary.Clear();
            foreach (var item in response.Items)
            {
                // Each call replaces the contents of nodeSummary, so a second load while the
                // component stays alive lists each row once.
                nodeSummary.Add((ReplicationNodeSummaryViewModel)item);
            }
        }

        protected async Task GetActivitySummary()
        {
            var fetcher = PortalService.Api.Core.ReplicationActivityNode;

            var query = new ReplicationSummaryQueryDto();
            query.PageSize = Options.MaxPageSize; // Fetch a large number of items for summary

            var response = await fetcher.GetReplicationActivitySummary(query);
            foreach (var item in response.Items)
            {
                activitySummary.Add((ReplicationNodeSummaryViewModel)item);
            }
        }


        /// <summary>
        /// Called by LogSummary through OnGetLogs with its own query; each call returns a fresh
        /// list rather than storing results here.
        /// </summary>
        protected async Task<List<LogViewModel>> GetLogItems(LogDataQueryDto queryDto)
        {
            var logItems = new List<LogViewModel>();

            var entityFetcher = PortalService.Api.Core.ReplicationLog;
            var response = await entityFetcher.ListAsync(queryDto);

            foreach (var item in response.Items)
            {
                logItems.Add((LogViewModel)item);
            }

            return logItems;
        }



        protected async Task GetErrorNodes()
        {
            var fetcher = PortalService.Api.Core.ReplicationJobNode;

            var query = new ReplicationTopNodesQueryDto();
            // Capped at 20 to match the "Last 20 failed nodes" heading in the markup.
            query.PageSize = 20; // Fetch the last 20 failed nodes

            var response = await fetcher.GetReplicationTopNodes(query);
            foreach (var item in response.Items)
            {
                errorEntries.Add((ReplicationFailedNodeViewModel)item);
            }
        }
    }

}
