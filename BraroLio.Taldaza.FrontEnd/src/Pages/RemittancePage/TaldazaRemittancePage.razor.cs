/*
 * Shows an organisation's remittance detail summaries in a server-paged MudBlazor data grid,
 * filtered by distributor and search text. OnInitialized builds the org-specific service from the
 * route's OrgCode, and every later load or action goes through that service. The grid's loader
 * turns page, sort and filter state into a query, and caches the distributor list on its first
 * run. Row checkboxes feed a selection set that drives the commit and cancel flags; both actions
 * send the selected ids in one bulk call, then clear the selection and reload. Failures are stored
 * in _pageLoadError for display rather than thrown.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Exceptions;
using AlsalioException = BraroLio.Taldaza.SharedModel.Exceptions.AlsalioException;
using BraroLio.Taldaza.FrontEnd.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.RemittancePage
{
    [Route("/Org/{OrgCode}/Taldaza/RemittanceSummary")]
    [Route("/Org/{OrgCode}/Taldaza/RemittanceSummary/{Distributor}")]
    public partial class TaldazaRemittancePage : ComponentBase
    {
        #region injects
        [Inject]
        private NavigationManager _nav { get; set; } = default!;

        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        /// <summary>
        /// Used once, in OnInitialized, to build the service bound to OrgCode.
        /// </summary>
        [Inject]
        private ITaldazaServiceFactory TaldazaServiceFactory { get; set; } = default!;

        [Inject]
        private IDialogService Dialog { get; set; } = default!;

        #endregion
        #region Page filtering properties
        private string _searchString = string.Empty;
        /// <summary>
        /// Empty until the first grid load fills it; the create wizard receives whatever this holds
        /// when it opens.
        /// </summary>
        private List<DistributorItemDto> _distributors = new List<DistributorItemDto>();


        private MudDataGrid<RemittanceDetailSummaryItemDto> _dataGrid = new(); // store grid instance, so we can reload it
        #endregion

        /// <summary>
        /// Null until OnInitialized runs, so nothing may load data before that.
        /// </summary>
        private ITaldazaService _taldazaService;

        //state properties
        private string _selectedDistributor = string.Empty;
        /// <summary>
        /// One message shared by loading, commit, cancel and download failures, each overwriting
        /// the last.
        /// </summary>
        private string _pageLoadError = string.Empty;

        /// <summary>
        /// Holds the row objects the user ticked; it supplies the ids for the bulk calls and is the
        /// only input to both action flags.
        /// </summary>
        private HashSet<RemittanceDetailSummaryItemDto> _selectedLineItems = new HashSet<RemittanceDetailSummaryItemDto>();

        //action flags
        private bool _isCommitEnabled = false;
        private bool _isDeleteCommitEnabled = false;

        //url parameters
        [Parameter] public string OrgCode { get; set; }
        [Parameter] public string ParticipantCode { get; set; }

        [Parameter]
        public string Distributor { get; set; } 

        protected override void OnInitialized()
        {
            // Must come before OnInitializedAsync, whose reload calls the loader, which uses this
            // service.
            _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);
            base.OnInitialized();
        }
        protected async override Task OnInitializedAsync()
        {
            // A route such as /Org/A1/Taldaza/RemittanceSummary/D1 presets the distributor filter
            // to D1 before the grid is queried.
            if (!string.IsNullOrEmpty(Distributor))
            {
                this._selectedDistributor = Distributor;
                await this._dataGrid.ReloadServerData();

             }
            await base.OnInitializedAsync();
        }

        private void NavigateToAllocations(string paymentRef)
        {
            // For OrgCode A1 and paymentRef P9 this opens
            // /Org/A1/Taldaza/Invoices?payment_reference=P9.
            _nav.NavigateTo("/Org/"+ OrgCode + "/Taldaza/Invoices?payment_reference=" + paymentRef);
        }
       
        private bool GetSelectedStatus(RemittanceDetailSummaryItemDto item)
        {
            // A row shows as ticked only while that same object is in the selection set.
            return _selectedLineItems.Contains(item);
        }
        private bool IsDisabled(RemittanceDetailSummaryItemDto item)
        {
            return false;
        }
        private void OnSelectedItemsChanged(RemittanceDetailSummaryItemDto remittanceDetail, bool isSelected)
        {
            Console.WriteLine("OnSelectedItemsChanged");
            // HashSet.Add ignores a row already present and Remove ignores one that is absent, so
            // repeated events leave the set consistent.
            if (isSelected) { _selectedLineItems.Add(remittanceDetail); } else { _selectedLineItems.Remove(remittanceDetail); }
            // Commit shows only while at least one selected row is uncommitted; an empty selection
            // hides it. Cancel shows only while every selected row is uncommitted and neither
            // cancelled nor committed, as OnCancelRemittance checks.
            _isCommitEnabled = _selectedLineItems?.Any(x => !x.IsComitted) == true;
            // For example, ticking an uncommitted row A and a committed row B enables Commit
            // because of A but disables Cancel because of B.
            _isDeleteCommitEnabled = _selectedLineItems.Count > 0 && !_selectedLineItems.Any(x => x.IsComitted || x.Status is eRemittanceSummaryStatus.Cancelled or eRemittanceSummaryStatus.Committed);
        }
        private async Task<GridData<RemittanceDetailSummaryItemDto>> LoadTaldazaRemittanceDetailData(GridState<RemittanceDetailSummaryItemDto> state)
        {
            try
            {
                Console.WriteLine("LoadTaldazaRemittanceDetailData");
                // The list is fetched only while the cache is empty; if the service returns no
                // distributors, it is fetched again on every load.
                if (_distributors.Count == 0)
                {
                    _distributors = (await _taldazaService.Distributor.ListAsync(new DistributorQueryDto())).Items;
                }
                // The grid counts pages from 0 and the service from 1, so grid page 0 becomes
                // PageNum 1. Sorts on Amount descending then Date ascending become "Amount DESC,
                // Date ASC"; with no sorts OrderBy is an empty string.
                var request = new RemittanceDetailSummaryQueryDto
                {
                    PageNum = state.Page + 1,
                    PageSize = state.PageSize,
                    OrderBy = string.Join(", ", state.SortDefinitions.Select(x => $"{x.SortBy} {(x.Descending ? "DESC" : "ASC")}")),
                    DistributorCode = _selectedDistributor
                };
                // An empty search box leaves Search unset instead of sending an empty filter.
                if (_searchString != string.Empty)
                {
                    request.Search = _searchString;
                }
                var results = await _taldazaService.RemittanceDetailSummary.ListAsync(request);
                // TotalItems carries the server's full count so the grid can work out the number
                // of pages.
                return new GridData<RemittanceDetailSummaryItemDto>
                {
                    Items = results.Items,
                    TotalItems = results.TotalCount
                };
            }
            catch (Exception ex)
            {
                // A failed load keeps the message for display; the code below runs only in this
                // case, since success returns above.
                this._pageLoadError = ex.GetExceptionMessage();
            }
            // Re-renders so the message appears, then hands the grid an empty result so it shows
            // no rows instead of failing.
            StateHasChanged();
            return new GridData<RemittanceDetailSummaryItemDto>();
        }
        
        private async Task OnFilterClicked()
        {
            // Re-queries with the current filters; paging and sorting come from the grid's own
            // state.
            await this._dataGrid.ReloadServerData();
        }
        private async Task OnRemittanceIssued()
        {
            // The selection is cleared and both flags reset before reloading because reloaded rows
            // are new objects that the set would no longer match.
            _selectedLineItems.Clear();
            _isCommitEnabled = _isDeleteCommitEnabled = false;
            await this._dataGrid.ReloadServerData();
        }
        private async Task OnClearFilters()
        {
            // After clearing, DistributorCode is sent as an empty string.
            this._selectedDistributor = string.Empty;
            this._searchString = string.Empty;
            await this._dataGrid.ReloadServerData();
        }
       
        private async Task OnCancelRemittance()
        {
            try
            { 
                // These checks stop the call before any request; the selection is kept, so the
                // user can untick the offending rows.
                if (_selectedLineItems.Any(x => x.IsComitted) == true)
                {
                    this._pageLoadError = "some of selected remittances already committed";
                    return;
                }
                if (_selectedLineItems.Any(x => x.Status == eRemittanceSummaryStatus.Cancelled || x.Status== eRemittanceSummaryStatus.Committed))
                {
                    this._pageLoadError = "some of selected remittances are in Cancelled/Error Status";
                    return;
                }

                // All selected ids go in one bulk call; the selection is cleared on the reload.
                await _taldazaService.RemittanceDetailSummary.CancelBulkRemittance(_selectedLineItems.Select(x => x.RemittanceSummaryId).ToList());
                await OnRemittanceIssued();
            }
            catch(Exception ex)
            {
                // Every failure, whatever its type, is shown with its message.
                this._pageLoadError = "Failed to cancel remittance :" + ex.Message;
            }
           
        }
        private async Task OnCommitRemittance()
        {
            try
            {
                // The same two rules as cancel. A mix of committed and uncommitted rows enables
                // the Commit button but is rejected here.
                if (_selectedLineItems.Any(x => x.IsComitted) == true)
                {
                    this._pageLoadError = "some of selected remittances already committed";
                    return;
                }
                if (_selectedLineItems.Any(x => x.Status == eRemittanceSummaryStatus.Cancelled || x.Status == eRemittanceSummaryStatus.Committed))
                {
                    this._pageLoadError = "some of selected remittances are in Cancelled/Error Status";
                    return;
                }

                // All selected ids go in one bulk call; a success clears the selection and
                // reloads.
                await _taldazaService.RemittanceDetailSummary.CommitBulkRemittance(_selectedLineItems.Select(x =>  x.RemittanceSummaryId).ToList());
                await OnRemittanceIssued();
            }
            catch (Exception ex)
            {
                // On failure the selection and flags are left as they were, so the action can be
                // retried.
                this._pageLoadError = "Failed to commit remittance :" + ex.Message;
            }

        }
        private async Task OnCreateRemittanceClicked() 
        {
            var parameters = new DialogParameters<RemittanceCreateWizard>();
            parameters.Add("OrgCode", OrgCode);
            parameters.Add("Distributors", this._distributors);
            Console.WriteLine("Create Remittance Clicked");
            // The backdrop click is disabled, so the dialog closes only through its own buttons or
            // close button.
            var dialog = await Dialog.ShowAsync<RemittanceCreateWizard>("Create Remittance Wizard", parameters, new DialogOptions { BackdropClick = false, CloseButton = true, MaxWidth = MaxWidth.Medium });
            var result = await dialog.Result;
            // Reloads once the dialog has closed, however it closed, so new remittances appear.
            await this._dataGrid.ReloadServerData();
        }
        private async Task DownloadRemitanceFile(int taldazaFileId)
        {
            try
            {
                // Gets the file's data by id, then sends the browser to the returned Url to fetch
                // the file.
                TaldazaFileDataDto file = await _taldazaService.TaldazaFile[taldazaFileId].DataAsync();
                _nav.NavigateTo(file.Url);
            }
            catch (Exception ex) 
            {
                // Writes the full exception to the browser console and shows only its message on
                // the page.
                Console.WriteLine(ex);
                this._pageLoadError = "Failed to download remittance file :" + ex.Message;
            }
        }
        #region Filtering Components

        private async Task OnSearchStringChanged(string value)
        {
            this._searchString = value;
            // Each change reloads the grid at once with the new text.
            await this._dataGrid.ReloadServerData();

        }
        private async Task SetSelectedDistributor(string distributor)
        {
            this._selectedDistributor = distributor;
            await this._dataGrid.ReloadServerData();
        }
        #endregion
        /// <summary>
        /// Overload for invoice rows: such a row is disabled unless its status is Pending.
        /// </summary>
        private bool IsDisabled(InvoiceSummaryItemDto item)
        {
            return item.InvoiceSummaryStatusId != eInvoiceSummaryStatus.Pending;
        }
    }
}
