/*
 * Shows an organization's open statements in a selectable grid, with a filter group, page-by-page
 * "load more", a per-statement PDF dialog and a bulk download dialog. Filter values are turned
 * into `_query` by FilterValuesChanged, and the list is not refetched until a lookup runs.
 * GetGridItems sends `_query` to the statement API, records the paging state and keeps only rows
 * with the Open status. A lookup replaces the rows from page 1, while load more appends the next
 * page. The grid's selection and `_itemsSelected` are cleared together whenever rows are replaced
 * or a dialog is canceled.
 */
using System.Collections.Generic;
using MudBlazor;
using System.Linq;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Finance.Statements
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Finance/Statements")]
    public partial class Statements : MenuPageComponentBase
    {
        private const string ListIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 10.5c-.83 0-1.5.67-1.5 1.5s.67 1.5 1.5 1.5 1.5-.67 1.5-1.5-.67-1.5-1.5-1.5zm0-6c-.83 0-1.5.67-1.5 1.5S3.17 7.5 4 7.5 5.5 6.83 5.5 6 4.83 4.5 4 4.5zm0 12c-.83 0-1.5.68-1.5 1.5s.68 1.5 1.5 1.5 1.5-.68 1.5-1.5-.67-1.5-1.5-1.5zM7 19h14v-2H7v2zm0-6h14v-2H7v2zm0-8v2h14V5H7z\"/>";
        private const string DownloadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 9h-4V3H9v6H5l7 7 7-7zM5 18v2h14v-2H5z\"/>";

        /// <summary>
        /// Rows shown in the grid. A lookup replaces them and load more appends to them.
        /// </summary>
        private List<StatementViewModel> _items = new();
        /// <summary>
        /// Snapshot of the grid's selection, set by OnSelectedItemsChange. It is the input for the
        /// bulk download dialog.
        /// </summary>
        private List<StatementViewModel> _itemsSelected = new();
        /// <summary>
        /// Set by OnSecuredAsync or awaited from OrgServiceProvider on render. GetGridItems and
        /// GetFilesList dereference it with `!`, so it must be set before they run.
        /// </summary>
        private OrgService? _orgService;
        private bool _isFirstLoad = true;
        /// <summary>
        /// Written by OpenStatementDialog and read by GetFilesList, both to choose which statement
        /// to fetch and to check the cache.
        /// </summary>
        private string _selectedStatementNumber = string.Empty;
        private AlsalioStatementGrid _alsalioStatementGrid = new();
        private AlsalioFilterGroup? _alsalioFilterGroupRef;
        private bool _loading;
        /// <summary>
        /// Paging state copied from the last successful API response. A failed call leaves these
        /// values unchanged.
        /// </summary>
        private int _totalPage;
        private int _currentPage;
        private bool _showLoadMore;
        /// <summary>
        /// Set when filters change and cleared by OnLookupItems. While it is set, load more does a
        /// full lookup instead of appending.
        /// </summary>
        private bool _queryChanged;
        /// <summary>
        /// Makes the initial fetch run once even when it returns no rows. Without it, an empty
        /// first result would refetch on every render.
        /// </summary>
        private bool _fetchedData = false;
        /// <summary>
        /// Starts at page 1 with the maximum page size. FilterValuesChanged replaces the whole
        /// object, and the lookup and load-more paths update PageNum.
        /// </summary>
        private StatementQueryDto _query = new()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };

        /// <summary>
        /// Each Label is also the dictionary key that ToQueryDto reads. Renaming a label makes that
        /// indexer throw KeyNotFoundException. The ValuesChanged callbacks here only log.
        /// </summary>
        private List<AlsalioFilterItem> FilterItems { get; set; } = new()
            {
                 new AlsalioFilterItem()
                 {
                    FilterType = AlsalioFilterType.TextField,
                    Label = "Search",
                    GridStyle = "padding:28px 12px 12px 12px",
                    ValuesChanged = (string value) =>
                    {
                        Console.WriteLine("Search: " + value);

                        return Task.CompletedTask;
                    },
                    Width = 3
                },
                 new AlsalioFilterItem()
                 {
                    FilterType = AlsalioFilterType.DateRangePicker,
                    Label = "Due Date",
                    ValuesChanged = (string value) =>
                    {
                        Console.WriteLine("Due Date: " + value);

                        return Task.CompletedTask;
                    },
                    DataList = new List<string> { "Zero", "Negative" },
                    GridStyle = "padding:28px 12px 12px 12px",
                    Width = 3
                },
                 new AlsalioFilterItem()
                 {
                     FilterType = AlsalioFilterType.DateRangePicker,
                    Label = "Issue Date",
                    ValuesChanged = value =>
                    {
                        Console.WriteLine("Issue Date: " + value);

                        return Task.CompletedTask;
                    },
                    DataList = new List<string> { "Zero", "Negative" },
                    GridStyle = "padding:28px 12px 12px 12px",
                    Width = 3
                },
                 new AlsalioFilterItem()
                 {
                     FilterType = AlsalioFilterType.NumberRange,
                    Label = "Amount",
                    GridStyle = "padding:28px 12px 12px 12px",
                    ValuesChanged = value =>
                    {
                        Console.WriteLine("Amount: " + value);

                        return Task.CompletedTask;
                    },
                    Width = 3
                },
        };

        /// <summary>
        /// Also reused as the options of the bulk download dialog.
        /// </summary>
        private DialogOptions _filterDialogOptions = new()
        {
            CloseButton = true,
            FullWidth = true,
            MaxWidth = MaxWidth.Small,
            Position = DialogPosition.Center,
            NoHeader = false
        };

        [Inject] public IDialogService? DialogService { get; set; }
        /// <summary>
        /// Storing the service here lets OnAfterRenderAsync skip awaiting the provider, because of
        /// the `??=`.
        /// </summary>
        private Task OnSecuredAsync(OrgService orgService)
        {
            Console.WriteLine("OnSecuredAsync");
            _orgService = orgService;

            return Task.CompletedTask;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs after any render until the first fetch completes, not only when firstRender is
            // true.
            if (_items.Count == 0 && !_fetchedData)
            {
                _orgService ??= await OrgServiceProvider;

                _loading = true;
                _query.PageNum = 1;
                _items = await GetGridItems();
                _loading = false;
                // The rows were just replaced, so any earlier selection no longer matches them and
                // is cleared.
                _alsalioStatementGrid.ResetSelectedItems();
                _itemsSelected.Clear();
                _fetchedData = true;
                // Rendering is not triggered by OnAfterRenderAsync itself, so the fetched rows
                // need an explicit re-render. On that render the guard fails because
                // `_fetchedData` is now true.
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Builds a new query at page 1, so a filter cleared in the UI does not carry over. Empty
        /// values leave their field unset. A non-numeric Amount makes Convert.ToDecimal throw
        /// FormatException.
        /// </summary>
        private StatementQueryDto ToQueryDto(Dictionary<string, string> filterItems)
        {
            StatementQueryDto statementQueryDto = new() { PageNum = 1, PageSize = Options.MaxPageSize };
            var search = filterItems["Search"];
            var dueDateDate = filterItems["Due Date"];
            var issueDate = filterItems["Issue Date"];
            var amount = filterItems["Amount"];

            if (!string.IsNullOrEmpty(search))
            {
                statementQueryDto.Search = search;
            }
            if (!string.IsNullOrEmpty(dueDateDate))
            {
                // Expects a value containing a ';' separator, with index 0 as the start and index
                // 1 as the end.
                var dateRange = GetFromDateToDate(dueDateDate);
                statementQueryDto.DueDateFromDate = dateRange[0];
                statementQueryDto.DueDateToDate = dateRange[1];
            }
            if (!string.IsNullOrEmpty(issueDate))
            {
                var dateRange = GetFromDateToDate(issueDate);
                statementQueryDto.IssueDateFromDate = dateRange[0];
                statementQueryDto.IssueDateToDate = dateRange[1];
            }
            if (!string.IsNullOrEmpty(amount))
            {
                statementQueryDto.Amount = Convert.ToDecimal(amount);
            }

            return statementQueryDto;
        }

        /// <summary>
        /// Strips any leading and trailing brackets, then splits on ';'. For example, "[A;B]" gives
        /// ["A","B"] and "[;B]" gives ["","B"].
        /// </summary>
        private static string?[] GetFromDateToDate(string dateRangeFilterItem)
        {
            return dateRangeFilterItem.Trim('[', ']').Split(';');
        }

        /// <summary>
        /// This is an async void event handler, so callers cannot await it. API failures are caught
        /// inside GetGridItems, which then yields an empty list.
        /// </summary>
        private async void OnLookupItems()
        {
            _queryChanged = false;
            _loading = true;
            _query.PageNum = 1;
            _items = await GetGridItems();
            _loading = false;
            _alsalioStatementGrid.ResetSelectedItems();
            _itemsSelected.Clear();
            StateHasChanged();
        }

        private async void OnLoadMore()
        {
            // After a filter change the rows no longer match the query, so start again from page 1.
            if (_queryChanged)
            {
                // Because OnLookupItems is async void, this returns before the new rows arrive.
                OnLookupItems();
                return;
            }
            _loading = true;
            // Uses the page number from the last response. For example, if the last response was
            // page 2, this requests page 3.
            _query.PageNum = _currentPage + 1;
            var newItems = await GetGridItems();
            // Appends the new page to the existing rows rather than replacing them, which keeps
            // the rows already shown.
            _items = _items.Concat(newItems).ToList();

            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Uses whatever `_query` holds when called. Rows are filtered to Open after paging, so a
        /// page can show fewer rows than PageSize. On an exception the error is logged and an empty
        /// list is returned.
        /// </summary>
        private async Task<List<StatementViewModel>> GetGridItems()
        {
            List<StatementViewModel> list = new();
            try
            {
                var queryResult = await _orgService!.Api.Statement.ListAsync(_query);

                _totalPage = queryResult.TotalPages;
                _currentPage = queryResult.PageNum;
                // For example, TotalPages 3 with PageNum 3 hides the button, and PageNum 2 shows
                // it.
                _showLoadMore = !(_totalPage == _currentPage);

                // When TotalCount is 0, Items is not read and the empty list is returned.
                if (queryResult.TotalCount != 0)
                {
                    list = queryResult.Items.Select(r => r.ToStatementViewModel()).Where(x => x.Statuses == FinancialStatuses.Open).ToList();
                }
                _isFirstLoad = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return list;
        }

        /// <summary>
        /// Only stores the new query and marks it changed. No fetch happens until a lookup or load
        /// more runs.
        /// </summary>
        private async Task FilterValuesChanged(Dictionary<string, string> values)
        {
            _query = ToQueryDto(values);
            _queryChanged = true;

            await Task.CompletedTask;
        }


        /// <summary>
        /// Builds a statement path for the current OrgCode with a fixed statement number.
        /// </summary>
        private string GetUrl()
        {
            return "/Org/" + OrgCode + "/Statements/" + "TS001048";
        }

        /// <summary>
        /// Stores the statement number before the dialog opens, because the GetFilesList callback
        /// passed to the dialog reads it. Nothing is shown when DialogService is null.
        /// </summary>
        private async void OpenStatementDialog(string statementNumber)
        {
            _selectedStatementNumber = statementNumber;
            List<FileLinkType> types = new(){
                FileLinkType.AccountPDF,
                FileLinkType.ASRPDF
            };
            var parameters = new DialogParameters
            {
                    { "Entity", "Statements" },
                    { "NavigateUrl", "/Org/" + OrgCode + "/Finance/Statement/" + _selectedStatementNumber },
                    { "Title", "Statement " + _selectedStatementNumber },
                     { "GetFilesList", new Func<FileLinkType, Task<List<PortalFileLinkItemDto>>>(GetFilesList) },
                    { "FileTypesToDownload", types }
            };
            var dialogOptions = new DialogOptions()
            {
                MaxWidth = MaxWidth.Large,
                FullWidth = true,
                NoHeader = true
            };

            if (DialogService is not null)
            {

                // The dialog is given two callbacks' worth of input: the PDF types it may download
                // and a GetFilesList callback to fetch files of each type.
                var dialog = await DialogService.ShowAsync<AlsalioPdfDownloadDialog>(null, parameters, dialogOptions);
                var dialogResult = await dialog.Result;
                // Only a cancel clears the grid selection. Any other close keeps it.
                if (dialogResult!.Canceled)
                {
                    _alsalioStatementGrid.ResetSelectedItems();
                    _itemsSelected.Clear();
                }
            }

        }
        /// <summary>
        /// Cache for the last fetched statement, keyed by its StatementNumber.
        /// </summary>
        private StatementDataDto? _statementDto;

        private async Task<List<PortalFileLinkItemDto>> GetFilesList(FileLinkType type)
        {
            try
            {
                //The function is called multiple types for the pdf dialog, just to improve performance, after the first call, the files will be stored in a variable and not called again to the API.
                if (_statementDto is null || _statementDto.StatementNumber != _selectedStatementNumber)
                {
                    _statementDto = await _orgService!.Api.Statement[_selectedStatementNumber].DataAsync();
                }


                var items = new List<PortalFileLinkItemDto>();
                // Keeps only files whose type matches the request. For example, a call with
                // AccountPDF returns only the AccountPDF entries.
                foreach (var it in _statementDto.Files)
                {
                    if (it.Type == type)
                    {
                        items.Add(it);
                    }
                }

                return items;

            }
            catch (Exception ex)
            {
                // If fetching fails, the error is logged and an empty list is returned, so the
                // dialog gets no files.
                Console.WriteLine(ex);
            }
            return new List<PortalFileLinkItemDto>();
        }


        private void OnSelectedItemsChange(IEnumerable<StatementViewModel> items)
        {
            _itemsSelected = items.ToList();
        }

        /// <summary>
        /// Each selected statement becomes an item of type Account. A null statement number is sent
        /// as an empty string.
        /// </summary>
        private List<TransactionDownloadRequestItemDto> MapToDownloadRequestItems(List<StatementViewModel> statementViewModels)
        {
            return statementViewModels.Select(statementViewModel => new TransactionDownloadRequestItemDto
            {
                TransactionNumber = statementViewModel.StatementNumber ?? string.Empty,
                TransactionType = AccountFinanceType.Account,
            }).ToList();
        }

        private async System.Threading.Tasks.Task ShowFileDownloadDialog(EventArgs args)
        {
            // Reuses the filter dialog options, so this dialog also gets a close button and a
            // small, centered, full-width layout.
            var options = _filterDialogOptions;
            var parameters = new DialogParameters<FileDownloadDialog>
        {
            { x => x.TransactionDownloadRequestItem, MapToDownloadRequestItems(_itemsSelected.ToList())}
        };
            var dialog = await DialogService?.ShowAsync<FileDownloadDialog>(string.Empty, parameters, options)!;
            var result = await dialog.Result;

            // As with the statement dialog, cancelling resets both the grid selection and the
            // local selection list.
            if (result!.Canceled)
            {
                _alsalioStatementGrid.ResetSelectedItems();
                _itemsSelected.Clear();
            }
        }
    }
}
