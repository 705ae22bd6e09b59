/*
 * Shows an organisation's dispute summaries in a server-paged MudBlazor grid, with distributor,
 * status and search filters. The grid fetches each page through LoadDisputeSummaryDetails, which
 * reads the filter fields, so a filter change only has to set its field and call ReloadServerData.
 * The service built from OrgCode in OnInitialized is shared by every load and delete. Ticked rows
 * form a selection set that decides _isCancelEnabled. Deleting sends the selected summaries'
 * invoice ids and then clears that selection.
 */
using BraroLio.Portal.Controls.Helpers;
using MudBlazor.Utilities;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;
using Microsoft.IdentityModel.Tokens;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.FrontEnd.Pages.DisputePage
{
    [Route("/Org/{OrgCode}/Taldaza/Disputes")]
    public partial class DisputesPage : ComponentBase
    {
        #region Parameters and injections
        private ITaldazaService? _taldazaService;

        [Inject] private Microsoft.AspNetCore.Components.NavigationManager? _nav { get; set; }
        [Inject] private ITaldazaServiceFactory? TaldazaServiceFactory { get; set; }
        [Inject] private IDialogService? Dialog { get; set; }
        [Inject] private IDialogService? _dialogService { get; set; }
        [Parameter] public string? OrgCode { get; set; }
        [Parameter] public string? Distributor { get; set; }
        private string _searchString = string.Empty;
        private List<DistributorItemDto> _distributors = new();
        private MudBlazor.MudDataGrid<DisputeSummaryDto> _dataGrid = new();
        private string _selectedDistributor = string.Empty;
        private string? _selectedStatus;
        private string _pageLoadError = String.Empty;
        private HashSet<DisputeSummaryDto> _selectedSummaryItems = new HashSet<DisputeSummaryDto>();
        private bool _isCancelEnabled = false;
        #endregion

        #region Page Override
        protected override void OnInitialized()
        {

            // This runs before OnInitializedAsync, so the service exists before any grid load uses
            // it.
            _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);
            base.OnInitialized();
        }
        protected override async Task OnInitializedAsync()
        {
            if (!string.IsNullOrEmpty(Distributor))
            {
                _selectedDistributor = Distributor;
                // A Distributor route parameter preselects that filter and refreshes the grid with
                // it.
                await _dataGrid.ReloadServerData();
            }

            await base.OnInitializedAsync();
        }


        #endregion

        #region Event handlers
        private bool GetSelectedStatus(DisputeSummaryDto item) => _selectedSummaryItems.Contains(item);

        private bool IsDisabled(DisputeSummaryDto item) => false;


        private void OnSelectedItemsChanged(DisputeSummaryDto disputeSummary, bool isSelected)
        {

            if (isSelected)
            {
                _selectedSummaryItems.Add(disputeSummary);
            }
            else
            {
                _selectedSummaryItems.Remove(disputeSummary);
            }

            Console.WriteLine($"OnSelectedItemsChanged {_selectedSummaryItems.Count()}");

            var allDisputes = _selectedSummaryItems.SelectMany(x => x.DisputeDetails).ToList();
            // True only when the selection holds at least one detail and every detail is Cancelled
            // or DerivativeInvoiceExists. For example, details [Cancelled,
            // DerivativeInvoiceExists] give true, and adding a detail with any other status gives
            // false. An empty selection, or summaries with no details, also give false.
            _isCancelEnabled = allDisputes.Any() && !allDisputes.Any(x => x.StatusCode != eDisputeDetailStatus.Cancelled && x.StatusCode != eDisputeDetailStatus.DerivativeInvoiceExists);

            Console.WriteLine($"Disputes count:{allDisputes.Count()} IsCancelEnabled:{_isCancelEnabled}");

            StateHasChanged();
        }
        #endregion 

        #region CRUD

        private async Task<GridData<DisputeSummaryDto>> LoadDisputeSummaryDetails(GridState<DisputeSummaryDto> state)
        {
            try
            {
                // The distributor list is fetched on the first load only. If the service returns
                // no distributors, the list is fetched again on each load.
                if (_distributors.Count == 0)
                {
                    var distributorList = await _taldazaService.Distributor.ListAsync(new DistributorQueryDto());
                    _distributors = distributorList.Items;
                }

                // Sorting by Name descending and then Date ascending gives "Name DESC, Date ASC".
                // With no sort, the string is empty.
                var sortDefinition = string.Join(", ", state.SortDefinitions.Select(x => $"{x.SortBy} {(x.Descending ? "DESC" : "ASC")}"));
                // Grid pages start at zero and the query's pages start at one, so grid page 0 is
                // sent as PageNum 1.
                var queryParams = new DisputeSummaryQueryDto { PageNum = state.Page + 1, PageSize = state.PageSize, OrderBy = sortDefinition, Distributor = _selectedDistributor };

                if (_searchString != string.Empty)
                    queryParams.Search = _searchString;

                if (!string.IsNullOrEmpty(_selectedStatus))
                {
                    // Enum.Parse throws on a name that isn't in eDisputeDetailStatus. The catch
                    // below turns that into _pageLoadError.
                    queryParams.Status = Enum.Parse<eDisputeDetailStatus>(_selectedStatus);
                }

                var response = await _taldazaService.Dispute.SummaryListAsync(queryParams);
                return new GridData<DisputeSummaryDto>() { Items = response.Items, TotalItems = response.TotalCount };
            }
            catch (Exception ex) { _pageLoadError = ex.Message; }
            // Only reached after an exception. It re-renders to show the error and gives the grid
            // an empty page.
            StateHasChanged();
            return new GridData<DisputeSummaryDto>();
        }

        private void RowClicked(DataGridRowClickEventArgs<DisputeSummaryDto> obj)
        {
        }

        private void RowRightClicked(DataGridRowClickEventArgs<DisputeSummaryDto> obj)
        {
        }



        private async Task OnFilterClicked()
        {
            await _dataGrid.ReloadServerData();
        }

        private async Task OnDeleteClicked()
        {
            try
            {
                // With nothing selected, the flag is reset and no confirmation dialog is shown.
                if (!_selectedSummaryItems.Any())
                {
                    _isCancelEnabled = false;
                    return;
                }
                if (!await _dialogService.ConfirmDelete())
                {
                    return;
                }

                // One id per selected summary.
                var invoiceSummaryIds = _selectedSummaryItems.Select(x => x.InvoiceSummaryId).ToList() ?? new List<int>();
                await _taldazaService.Dispute.DeleteInvoiceDisputes(invoiceSummaryIds);

                // The deleted summaries leave the selection, so the button hides until new ticks.
                _selectedSummaryItems.Clear();
                _isCancelEnabled = false;
                await _dataGrid.ReloadServerData();

            }
            catch (Exception e) { _pageLoadError = e.Message; }
        }
        /// <summary>
        /// Every change of the search value reloads the grid from the server.
        /// </summary>
        private async Task OnSearchStringChanged(string value)
        {
            _searchString = value;
            await _dataGrid.ReloadServerData();

        }

        #endregion
    }
}
