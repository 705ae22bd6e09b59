/*
 * Shows a two-column pane for the organisation given by OrgCode, with a job list on the left and
 * the detail of the chosen job on the right. Whenever parameters are set, the settlement service
 * is fetched and its jobs are turned into list items, newest LastTime first, each coloured and
 * given an icon by its runtime status. Picking an item stores its title in _selectedJob. The next
 * render passes that name with OrgCode to CalendarJobDetail.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents
{
    [Authorize]
    public class CalendarJobPane: ComponentBase
    {
        [Inject] ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
        [Parameter, EditorRequired] public string OrgCode { get; set; } = string.Empty;

        private ISettlementService _settlementService = null!;

        private string _search = string.Empty;

        /// <summary>
        /// Replaced with a new list on every parameter set, so items from an earlier load never
        /// pile up. The list control receives this list as its Items at render time.
        /// </summary>
        private List<AlsalioLeftPanelListView2.PanelListItem> Items 
            = new List<AlsalioLeftPanelListView2.PanelListItem>();

        /// <summary>
        /// Starts empty, so CalendarJobDetail receives an empty JobName until a job is picked in
        /// the list.
        /// </summary>
        private string _selectedJob = string.Empty;

        /// <summary>
        /// Lays out a MudGrid with two MudItems that are 3 and 9 of the grid's 12 columns wide.
        /// Blazor's diff matches frames across renders by these constant sequence numbers, so each
        /// number must stay fixed to its position and never be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(2);
                gridBuilder.AddAttribute(3, "xs", 3);
                gridBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<AlsalioLeftPanelListView2>(5);
                    itemBuilder.AddAttribute(6, "Items", (IList<AlsalioLeftPanelListView2.PanelListItem>)Items);
                    // The callback is created with this component as receiver, so after
                    // JobSelectionChanged runs, the pane re-renders and the detail on the right
                    // gets the new job name.
                    itemBuilder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<AlsalioLeftPanelListView2.PanelListItem>(this, JobSelectionChanged));
                    itemBuilder.AddAttribute(8, "Height", "69vh");
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
                gridBuilder.OpenComponent<MudItem>(10);
                gridBuilder.AddAttribute(11, "xs", 9);
                gridBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<CalendarJobDetail>(13);
                    itemBuilder.AddAttribute(14, "OrgCode", OrgCode);
                    itemBuilder.AddAttribute(15, "JobName", _selectedJob);
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // The service is requested again on every parameter set and is not cached from an
            // earlier call.
            _settlementService = await this.SettlementClient.GetSettlementService();
            List<VJob>? jobs = await this._settlementService.GetJobs();
            this.Items = new();
            // Descending order on LastTime puts the most recently run job at the top. Jobs with no
            // LastTime compare as lower than any value, so they fall to the end.
            foreach(var job in jobs.OrderByDescending(x=>x.LastTime))
            {
                // SubText is the status, two spaces, then LastTime in local time formatted as MMM
                // dd-MM-yy hh:mm tt; a missing LastTime formats as the default DateTime. Statuses
                // are matched exactly and case-sensitively. Completed, Running and Failed get the
                // Success, Primary and Error colours and their own icon markup. Any other value,
                // for example "completed" or null, gets Default and the same icon markup as
                // Failed.
                AlsalioLeftPanelListView2.PanelListItem item = new AlsalioLeftPanelListView2.PanelListItem
                {
                    Title = job.Name,
                    SubText = $"{job.RuntimeStatus}  {job.LastTime.GetValueOrDefault().ToLocalTime():MMM dd-MM-yy hh:mm tt}",
                    AvatarColor = job.RuntimeStatus switch
                    {
                        "Completed" => MudBlazor.Color.Success,
                        "Running" => MudBlazor.Color.Primary,
                        "Failed" => MudBlazor.Color.Error,
                        _ => MudBlazor.Color.Default
                    },
                    AvatarIcon = job.RuntimeStatus switch
                    {
                        "Completed" => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>",
                        "Running"=> "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.48,2,2,6.48,2,12c0,5.52,4.48,10,10,10s10-4.48,10-10C22,6.48,17.52,2,12,2z M13.5,6c0.55,0,1,0.45,1,1 c0,0.55-0.45,1-1,1s-1-0.45-1-1C12.5,6.45,12.95,6,13.5,6z M16,12c-0.7,0-2.01-0.54-2.91-1.76l-0.41,2.35L14,14.03V18h-1v-3.58 l-1.11-1.21l-0.52,2.64L7.6,15.08l0.2-0.98l2.78,0.57l0.96-4.89L10,10.35V12H9V9.65l3.28-1.21c0.49-0.18,1.03,0.06,1.26,0.53 C14.37,10.67,15.59,11,16,11V12z\"/></g>",
                        "Failed" => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>",
                         _ => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>"

                    },
                };
                Items.Add(item);
            }
        }

        private void JobSelectionChanged(AlsalioLeftPanelListView2.PanelListItem item)
        {
            // Only the title is kept, and it is handed to the detail pane as JobName.
            _selectedJob = item.Title;
            
        }

        public class JobListItem
        {
            public string Name { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
            public DateTime LastRun { get; set; }
        }
    }
}
