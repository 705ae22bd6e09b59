/*
 * Shows a paged, sortable list of invoice summaries for one organisation in a MudBlazor data grid,
 * loading each page from a service built for the route's OrgCode. Start-up creates that service
 * and reads an optional payment_reference from the query string. When the route names a
 * distributor, start-up also loads the grid for it. Search text, status, due-before date and
 * payment reference are kept in fields that the grid loader copies into every list query, so the
 * handlers only update a field and reload. Picked rows go into a set that decides whether issuing
 * a remittance is enabled.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using BraroLio.Portal.Controls;
using InvoiceSummaryDataDto = BraroLio.Taldaza.SharedModel.Dto.InvoiceSummaryDataDto;
using InvoiceSummaryItemDto = BraroLio.Taldaza.SharedModel.Dto.InvoiceSummaryItemDto;
using InvoiceSummaryQueryDto = BraroLio.Taldaza.SharedModel.Dto.InvoiceSummaryQueryDto;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Taldaza.SharedModel;
using Microsoft.IdentityModel.Tokens;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.FrontEnd.Pages
{
    [Route("/Org/{OrgCode}/Taldaza/Invoices")]
    [Route("/Org/{OrgCode}/Taldaza/Invoices/{Distributor}")]
    public partial class TaldazaInvoicesPage
    {
        [Inject]
        private NavigationManager _nav { get; set; }

        [Parameter]
        public string OrgCode { get; set; }

        [Parameter]
        public string ParticipantCode { get; set; }

        [Parameter]
        public string Distributor {  get; set; }

        private string _searchString  = string.Empty;
        private DateOnly _currentDate = new DateOnly(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        private List<DistributorItemDto> _distributors = [];
        private MudDataGrid<InvoiceSummaryItemDto> _dataGrid = new ();
        private string _selectedDistributor = string.Empty;
        private string _pageLoadError = string.Empty;
        private bool _isIssueRemittanceEnabled;
        private HashSet<InvoiceSummaryItemDto> _selectedLineItems = [];
        private ITaldazaService _taldazaService;
        private string _selectedStatus;
        private string _paymentReference;
        private DateTime? _dueBeforeDate;
        [Inject] private MudBlazor.IDialogService Dialog { get; set; }
        [Inject] private ITaldazaServiceFactory TaldazaServiceFactory { get; set; }
        protected override void OnInitialized()
        {
            // The loader calls this service, so it must exist before any grid load; OnInitialized
            // runs before OnInitializedAsync, so the reload there can use it.
            _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);

            GetQueryParm();

            base.OnInitialized();
        }

        protected override async Task OnInitializedAsync()
        {
            // Only the second route supplies Distributor; without it _selectedDistributor stays
            // empty and queries carry an empty distributor.
            if (!string.IsNullOrEmpty(Distributor))
            {
                _selectedDistributor = Distributor;
                await _dataGrid.ReloadServerData();
            }
            await base.OnInitializedAsync();
        }

        private void GetQueryParm()
        {
            try
            {
                // Parsing the full URI isolates the query part, so "?payment_reference=X" yields
                // "X"; any failure here leaves _paymentReference null, which the loader treats as
                // no filter.
                var queryString = new Uri(_nav.Uri).Query;
                if (!string.IsNullOrEmpty(queryString))
                {
                    var queryParameters = HttpUtility.ParseQueryString(queryString);
                    if (queryParameters.AllKeys.Contains("payment_reference"))
                    {
                        _paymentReference = queryParameters["payment_reference"];
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task<GridData<InvoiceSummaryItemDto>> LoadTaldazaInvoiceSummaryData(GridState<InvoiceSummaryItemDto> state)
        {
            try
            {
                // Distributors are fetched on the first load and kept for later pages; an empty
                // result means they are requested again on the next load.
                if (_distributors.Count == 0)
                    _distributors = (await _taldazaService.Distributor.ListAsync(new DistributorQueryDto())).Items;

                // Each sort column becomes "Column ASC" or "Column DESC", joined by commas, so two
                // sorts give "Date DESC, Amount ASC"; with no sorts the string is empty.
                string? sortDefinition = string.Join(", ", state.SortDefinitions.Select(x => $"{x.SortBy} {(x.Descending ? "DESC" : "ASC")}"));
                // The grid's page index starts at zero while PageNum starts at one, so grid page 0
                // requests page 1.
                var queryFilter = new InvoiceSummaryQueryDto
                {
                    PageNum = state.Page + 1,
                    PageSize = state.PageSize,
                    OrderBy = sortDefinition,
                    Distributor = _selectedDistributor
                };

                if (_searchString != string.Empty)
                    queryFilter.Search = _searchString;

                if (!string.IsNullOrEmpty(_paymentReference))
                    queryFilter.PaymentReference = _paymentReference;

                if (_dueBeforeDate.HasValue)
                    queryFilter.DueBefore = DateOnly.FromDateTime(_dueBeforeDate.Value);

                // _selectedStatus must hold an exact enum name; a value that fails to parse throws
                // and is reported through _pageLoadError just like a service failure.
                if (!string.IsNullOrEmpty(_selectedStatus))
                    queryFilter.InvoiceSummaryStatus = Enum.Parse<eTaldazaInvoiceStatus>(_selectedStatus);

                // Make the list request
                var result = await _taldazaService.InvoiceSummary.ListAsync(queryFilter);

                return new GridData<InvoiceSummaryItemDto>()
                {
                    Items = result.Items,
                    TotalItems = result.TotalCount
                };
            }
            catch (Exception ex)
            {
                // The message is stored for display and StateHasChanged requests a re-render,
                // after which the grid receives an empty page.
                _pageLoadError = ExceptionHelpers.GetExceptionMessage(ex);
                StateHasChanged();
            }

            return new GridData<InvoiceSummaryItemDto>();
        }
        private void RowClicked(DataGridRowClickEventArgs<InvoiceSummaryItemDto> obj)
        {
        }

        private void RowRightClicked(DataGridRowClickEventArgs<InvoiceSummaryItemDto> obj)
        {
        }

        private async Task OnFilterClicked()
        {
            await _dataGrid.ReloadServerData();
        }

        /// <summary>
        /// The selection is cleared before the reload, so no earlier item stays selected and the
        /// remittance action stays disabled until a new pick is made.
        /// </summary>
        private async Task OnRemittanceIssued()
        {
            _selectedLineItems.Clear();
            _isIssueRemittanceEnabled = false;
            await _dataGrid.ReloadServerData();
        }

        private async Task OnSearchStringChanged(string value)
        {
            _searchString = value;
            await _dataGrid.ReloadServerData();
        }

        /// <summary>
        /// Returns true for every status except Unmatched.
        /// </summary>
        private bool IsDisabled(InvoiceSummaryItemDto item)
        {
            return item.InvoiceSummaryStatusId != eTaldazaInvoiceStatus.Unmatched;
        }

        private bool GetSelectedStatus(InvoiceSummaryItemDto item)
        {
            // The HashSet matches by the DTO's Equals and GetHashCode, so after a reload new
            // instances count as selected only if the DTO defines value equality.
            return _selectedLineItems.Contains(item);
        }

        private void OnSelectedItemsChanged(InvoiceSummaryItemDto invSummary, bool isSelected)
        {
            if (isSelected)
            {
                _selectedLineItems.Add(invSummary);
            }
            else
            {
                _selectedLineItems.Remove(invSummary);
            }

            // The remittance action is enabled exactly while at least one item is selected;
            // removing an item not in the set leaves the count unchanged.
            _isIssueRemittanceEnabled = _selectedLineItems.Count > 0;
        }
    }
}
