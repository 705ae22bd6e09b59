/*
 * Shows export files for one participant, export name and trigger, fetched from the settlement
 * service one page at a time instead of held in memory. The MudDataGrid calls LoadServerData with
 * its paging state. That method fixes the page size, asks the service for the matching page, and
 * returns the rows plus the total count that drives the pager. Each row's download button asks the
 * service for a link to the file and sends the browser there. SettlementService is set in
 * OnParametersSetAsync, and both of these calls read it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;
using BraroLio.Settlements.FrontEnd.SharedModel.Requests;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents
{
    [Authorize]
    public class ExportFileDetailsComponent: ComponentBase
    {
        [Inject] ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
        [Inject] NavigationManager _nav { get; set; } = null!;

        [Parameter, EditorRequired] public eSettlementExportTrigger Trigger { get; set; }
        [Parameter, EditorRequired] public string ParticipantCode { get; set; } = null!;
        [Parameter, EditorRequired] public string ExportName { get; set; }

        /// <summary>
        /// Holds only the rows of the page loaded most recently; each LoadServerData call replaces
        /// it.
        /// </summary>
        public List<ExportDetail> _exportDetails = new List<ExportDetail>();

        private ISettlementService SettlementService { get; set; } = null!;

        /// <summary>
        /// Seven rows per page for job-triggered exports and five for any other trigger. The value
        /// is used both as the grid's RowsPerPage and as the page size sent to the service.
        /// </summary>
        private int _pageSize => Trigger != eSettlementExportTrigger.Job ? 5 : 7;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "max-width:800px;");
            builder.OpenComponent<MudDataGrid<ExportDetail>>(2);
            // ServerData makes the grid call LoadServerData whenever it needs rows, such as on
            // first load or a page change, instead of reading an Items list.
            builder.AddAttribute(3, "ServerData", new Func<GridState<ExportDetail>, Task<GridData<ExportDetail>>>(LoadServerData));
            builder.AddAttribute(4, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<ExportDetail, string>>(5);
                columns.AddAttribute(6, "Property", (Expression<Func<ExportDetail, string>>)(x => x.FileName));
                columns.AddAttribute(7, "CellStyle", "max-width:200px;");
                columns.AddAttribute(8, "Title", "File Name");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<ExportDetail, DateTime>>(10);
                columns.AddAttribute(11, "Property", (Expression<Func<ExportDetail, DateTime>>)(x => x.LastExported));
                columns.AddAttribute(12, "CellStyle", "max-width:100px;");
                columns.AddAttribute(13, "Title", "Exported At");
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<ExportDetail>>(15);
                columns.AddAttribute(16, "Title", "Download");
                columns.AddAttribute(17, "CellTemplate", (RenderFragment<CellContext<ExportDetail>>)(context => cell =>
                {
                    cell.OpenComponent<MudIconButton>(18);
                    cell.AddAttribute(19, "Size", Size.Small);
                    cell.AddAttribute(20, "Target", "_blank");
                    // Clicking runs DownloadFile for the row's item. The button has no Href, so
                    // the link is obtained from the service at click time.
                    cell.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFile(context.Item)));
                    cell.AddAttribute(22, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>");
                    cell.AddAttribute(23, "Color", MudBlazor.Color.Primary);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.AddAttribute(24, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<ExportDetail>>(25);
                pager.CloseComponent();
            }));
            builder.AddAttribute(26, "RowsPerPage", _pageSize);
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        private async Task DownloadFile(ExportDetail item)
        {
            try
            {
                // The service returns a link for this participant and export detail id. NavigateTo
                // with forceLoad true does a full browser load of that link instead of in-app
                // routing, and replace false keeps the current page in history.
                string link  = await this.SettlementService.Export.DownloadExportDetailFile(ParticipantCode, item.ExportDetailId);
                this._nav.NavigateTo(link, true, false);
            }
            catch(Exception ex)
            {
                // Failures are only written to the console, and the user stays on the page with no
                // message shown.
                Console.WriteLine(ex);
            }
        }

        private async Task<GridData<ExportDetail>> LoadServerData(GridState<ExportDetail> state)
        {
            // Overwrites the size carried in the grid state, so the request always uses _pageSize
            // whatever the pager holds.
            state.PageSize = _pageSize;

            try
            {
                var result = await this.SettlementService.Export.ExportDetails(new BraroLio.Settlements.FrontEnd.SharedModel.PageRequest<ExportDetailRequest>
                {
                    IsPaged = true,
                    // The request's page starts at 1, the grid state's at 0.
                    Page = state.Page + 1,
                    PageSize = _pageSize,
                    item = new ExportDetailRequest
                    {
                        ExportName = this.ExportName,
                        Trigger = this.Trigger,
                        ParticipantCode = this.ParticipantCode,
                    }
                });

                _exportDetails = result.Items.ToList();
                Console.WriteLine("ExportDetails: " + _exportDetails.Count);

                // TotalItems comes from the service, not from the count of rows returned, so the
                // pager can offer every page. For example, 12 matching exports at a page size of 5
                // give pages of 5, 5 and 2 rows.
                return new GridData<ExportDetail>() { Items = _exportDetails, TotalItems = result.TotalItemCount };
            }
            catch(Exception ex)
            {
                Console.Error.WriteLine(ex);
                // The error is logged to standard error and then rethrown, so the grid's load
                // fails instead of showing an empty page as if it had succeeded.
                throw;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            // The service is set before the base call and fetched again on every parameter set.
            // LoadServerData and DownloadFile both depend on it being assigned here.
            this.SettlementService = await SettlementClient.GetSettlementService();
            await base.OnParametersSetAsync();
        }
    }
}
