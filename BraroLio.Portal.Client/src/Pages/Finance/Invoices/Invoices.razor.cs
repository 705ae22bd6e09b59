/*
 * Shows an organisation's invoices in a grid that loads page by page, with filters, a per-invoice
 * PDF dialog and a bulk download dialog for the selected rows. The first fetch happens in
 * OnAfterRenderAsync, and every fetch goes through GetGridItems. GetGridItems sends the shared
 * _query to the invoice API, records the page counters and keeps only Active invoices. Filter
 * changes only rebuild _query and raise _queryChanged, so OnLoadMore then reloads from page 1
 * instead of appending. Grid selection is mirrored in _itemsSelected and passed to the download
 * dialog. GetFilesList caches one invoice's data for the PDF dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Finance.Invoices;

[Authorize]
[Route("/Org/{OrgCode}/Finance")]
[Route("/Org/{OrgCode}/Finance/Invoices")]
[Layout(typeof(MainLayout))]
public partial class Invoices: MenuPageComponentBase
{
    [Inject]public IDialogService? DialogService { get; set; }
    [SupplyParameterFromQuery(Name = "Labels")]
    [Parameter]
    public string[]? Labels { get; set; }
    
    /// <summary>
    /// Rows currently shown: a lookup replaces this list and OnLoadMore appends to it.
    /// </summary>
    private List<InvoiceViewModel> _items = new();
    private List<InvoiceViewModel> _itemsSelected = new();
    private bool _isFirstLoad = true;
    private bool _loading;
    /// <summary>
    /// Limits the automatic fetch to one run even when it returns no rows; without it an empty
    /// result would trigger a new fetch on every render.
    /// </summary>
    private bool _fetchedData;
    private string _selectedInvoiceNumber = string.Empty;
    private AlsalioInvoiceGrid _alsalioInvoiceGrid = new AlsalioInvoiceGrid();
    private OrgService? _orgService;
    /// <summary>
    /// Shared query state: PageNum is overwritten before each fetch, and FilterValuesChanged
    /// replaces the whole object.
    /// </summary>
    private InvoiceQueryDto _query = new(){PageNum = 1, PageSize = Options.MaxPageSize};
    private AlsalioFilterGroup _alsalioFilterGroupRef;
    /// <summary>
    /// ToQueryDto reads the filter values by keys that match these four labels, so renaming a label
    /// breaks the lookup there.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new()
        {
            new AlsalioFilterItem //Search
            {
                FilterType = AlsalioFilterType.Search,
                Label = "Search",
                GridStyle = "padding:28px 12px 12px 12px",
                ValuesChanged = value =>
                {
                    // The per-item callback only writes the value to the console; the query is
                    // rebuilt from the full set of values in FilterValuesChanged.
                    Console.WriteLine($"Search: {value}");
                    return Task.CompletedTask;
                },
                Width = 3
            },
            new AlsalioFilterItem //Due Date (Date Range)
            {
                FilterType = AlsalioFilterType.DateRange,
                Label = "Due Date",
                ValuesChanged = value =>
                {
                    Console.WriteLine($"Due Date: {value}");
                    return Task.CompletedTask;
                },
                DataList = new List<string> {"Zero","Negative"},
                GridStyle = "padding:28px 12px 12px 12px",
                Width = 3
            },
            new AlsalioFilterItem //Issue Date (Date Range)
            {
                FilterType = AlsalioFilterType.DateRange,
                Label = "Issue Date",
                ValuesChanged = value =>
                {
                    Console.WriteLine($"Issue Date: {value}");
                    return Task.CompletedTask;
                },
                DataList = new List<string> {"Zero","Negative"},
                GridStyle = "padding:28px 12px 12px 12px",
                Width = 3
            },
            new AlsalioFilterItem   //Amount
            {
                FilterType = AlsalioFilterType.DigitRange,
                Label = "Amount",
                GridStyle = "padding:28px 12px 12px 12px",
                ValuesChanged = value =>
                {
                    Console.WriteLine($"Amount: {value}");
                    return Task.CompletedTask;
                },
                Width = 3
            }
        }
    ;
    #region Uncategorised

    /// <summary>
    /// Stores the service for API calls; OnAfterRenderAsync awaits OrgServiceProvider only if this
    /// has not run yet.
    /// </summary>
    private async Task OnSecuredAsync(OrgService orgService)
    {
        Console.WriteLine("OnSecuredAsync");
        _orgService = orgService;
        await Task.CompletedTask;
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs on any render until the first fetch completes, not only when firstRender is true.
        if(_items.Count==0 && _fetchedData == false)
        {
            _orgService ??= await OrgServiceProvider;
            _loading = true;
            _query.PageNum = 1;
            _items = await GetGridItems();
            _loading=false;
            // The rows were replaced, so an earlier selection would point at rows that are no
            // longer shown.
            _alsalioInvoiceGrid.ResetSelectedItems();
            _itemsSelected.Clear();
            _fetchedData = true;
            // Changes made after a render do not redraw by themselves; the render this triggers
            // sees _fetchedData set, so the fetch does not repeat.
            StateHasChanged();
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Fetches nothing; the new query applies on the next lookup or load-more.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _query = ToQueryDto(values);
        _queryChanged = true;
        await Task.CompletedTask;
    }
    /// <summary>
    /// The indexer throws KeyNotFoundException if any of the four keys is missing. Empty values
    /// leave their fields unset, and paging always restarts at page 1 with the maximum page size.
    /// </summary>
    private static InvoiceQueryDto ToQueryDto(Dictionary<string,string> filterItems)
    {
        var queryDto = new InvoiceQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };
        var valueSearch = filterItems["Search"];
        var dueDateFilterItemValue = filterItems["Due Date"];
        var issueDateFilterItemValue = filterItems["Issue Date"];
        var amountFilterItemValue = filterItems["Amount"];

        if (!string.IsNullOrEmpty(valueSearch)) queryDto.Search = valueSearch;
        if (!string.IsNullOrEmpty(dueDateFilterItemValue))
        {
            // Expects "[from;to]": for example "[a;b]" gives from "a" and to "b". A value with no
            // ';' yields one element, and dates[1] then throws.
            var dates = GetFromDateToDate(dueDateFilterItemValue);
            queryDto.DueDateFromDate = dates[0];
            queryDto.DueDateToDate = dates[1];
        }
        if (!string.IsNullOrEmpty(issueDateFilterItemValue))
        {
            var dates = GetFromDateToDate(issueDateFilterItemValue);
            queryDto.IssueDateFromDate = dates[0];
            queryDto.IssueDateToDate = dates[1];
        }

        if (!string.IsNullOrEmpty(amountFilterItemValue))
        {
            // Convert.ToDecimal parses with the current culture and throws FormatException on
            // non-numeric text.
            queryDto.Amount = Convert.ToDecimal(amountFilterItemValue);
        }
        return queryDto;
    }

    /// <summary>
    /// Strips any leading and trailing brackets and splits on ';' without checking how many parts
    /// result.
    /// </summary>
    private static string[] GetFromDateToDate(string dateRangeFilterItem)
    {
        return dateRangeFilterItem.Trim('[',']').Split(';');
    }
    /// <summary>
    /// Async void, so callers cannot await it; any errors from GetGridItems are already caught
    /// inside it.
    /// </summary>
    private async void OnLookupItems()
    {
        _queryChanged = false;
        _loading = true;
        _query.PageNum = 1;
        _items = await GetGridItems();
        _loading = false;
        _alsalioInvoiceGrid.ResetSelectedItems();
        _itemsSelected.Clear();
        StateHasChanged();
    }

    private async void OnLoadMore()
    {
        // After a filter change the rows no longer match the query, so start again from page 1.
        if (_queryChanged)
        {
            // OnLookupItems is async void, so this returns before the reload finishes.
            OnLookupItems();
            return;
        }
        _loading = true;
        // Builds on the page number from the last response: if the last response was page 2, this
        // requests page 3.
        _query.PageNum = _currentPage + 1;
        var newItems = await GetGridItems();
        // Appends without clearing the selection, so rows picked on earlier pages stay selected.
        _items = _items.Concat(newItems).ToList();
        _loading = false;
        StateHasChanged();
    }
    private int _totalPage = 0;
    private int _currentPage = 0;
    private bool _showLoadMore = false;
    private bool _queryChanged;
    private async Task<List<InvoiceViewModel>> GetGridItems()
    {
        var outputItems = new List<InvoiceViewModel>();
        try
        {
            // If _orgService is still null, the NullReferenceException is caught below and an
            // empty list is returned.
            var result = await _orgService!.Api.Invoice.ListAsync(_query);
            _totalPage = result.TotalPages;
            _currentPage = result.PageNum;
            // With TotalPages 3 and PageNum 3 the button hides; any mismatch, including zero total
            // pages, shows it.
            _showLoadMore = _totalPage != _currentPage;
            if (result.TotalCount > 0)
            {
                var items = result.Items
                    .Select(r => r.ToInvoiceViewModel()).ToList();
                // Filtering happens after paging, so a page can show fewer rows than PageSize, or
                // none at all, while more pages remain.
                outputItems = items
                    .Where(x => x.Status == FinancialStatuses.Active).ToList();
            }
            _isFirstLoad = false;
        }
        catch (Exception e)
        {
            // On failure the page counters keep the values from the previous successful call.
            Console.WriteLine(e.Message);
        }

        return outputItems;
    }
    
    /// <summary>
    /// Also reused as-is by ShowFileDownloadDialog.
    /// </summary>
    private readonly DialogOptions _filterDialogOptions = new()
    {
        CloseButton = true,
        FullWidth = true,
        MaxWidth = MaxWidth.Large,
        Position = DialogPosition.Center,
        NoHeader = false
    };

    private async void OpenInvoiceDialog(string invoiceNumber)
    {
        // GetFilesList reads this field when the dialog asks for files, so it must be set before
        // the dialog opens.
        _selectedInvoiceNumber = invoiceNumber;
        
        var fileTypesToDownload = new List<FileLinkType>(1)
        {
            FileLinkType.Download
        };

        var parameters = new DialogParameters
        {
            { "Entity", "Invoices" },
            { "NavigateUrl", "/Org/" + OrgCode + "/Finance/Invoice/" + _selectedInvoiceNumber },
            { "Title", "Invoice " + _selectedInvoiceNumber},
            { "GetFilesList", GetFilesList },
            { "FileTypesToDownload", fileTypesToDownload }
        };
        var options = new DialogOptions()
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            FullWidth = true,
            NoHeader = true
        };
        // When no dialog service was injected, nothing is shown.
        if (DialogService != null) await DialogService.ShowAsync<AlsalioPdfDownloadDialog>(null,parameters,options);
    }

    /// <summary>
    /// Data of the last invoice whose files were requested, reused across calls.
    /// </summary>
    private InvoiceDataDto? _invoiceDto;

    private async Task<List<PortalFileLinkItemDto>?> GetFilesList(FileLinkType type)
    {
        try
        {
            // Fetches again only when a different invoice is selected; opening the same invoice
            // twice reuses the cached data.
            if (_invoiceDto == null ||
                _invoiceDto.InvoiceNumber != _selectedInvoiceNumber)
            {
                _invoiceDto = await _orgService!.Api.Invoice[_selectedInvoiceNumber].DataAsync();
            }
            var result = new List<PortalFileLinkItemDto>();
            foreach (var item in _invoiceDto.Files)
            {
                if (item.Type == type) result.Add(item);
            }

            return result;
        }
        catch (Exception e)
        {
            // Errors end in an empty list rather than null.
            Console.WriteLine(e);
        }

        return new List<PortalFileLinkItemDto>();
    }
    #endregion

    #region File Download

    private void OnSelectedItemsChange(IEnumerable<InvoiceViewModel> items)
    {
        // Replaces the whole selection with the grid's current set.
        _itemsSelected = items.ToList();
    }
    private List<TransactionDownloadRequestItemDto> MapToDownloadRequestItems(List<InvoiceViewModel> items)
    {
        return items.Select(item => new TransactionDownloadRequestItemDto
        {
            TransactionNumber = item.InvoiceNumber?? string.Empty, 
            TransactionType = AccountFinanceType.ACCOUNTS_RECEIVABLE
        }).ToList();
    }
    
    private async Task ShowFileDownloadDialog(EventArgs args)
    {
        var options = _filterDialogOptions;
        var parameters = new DialogParameters<FileDownloadDialog>
        {
            {
                x => x.TransactionDownloadRequestItem, 
                MapToDownloadRequestItems(_itemsSelected.ToList())
            }
        };
        // If DialogService is null, the await here throws a NullReferenceException.
        var dialog = await DialogService?.ShowAsync<FileDownloadDialog>("", parameters, options)!;
        var result = await dialog.Result;
        // Only a cancelled dialog clears the selection; after a confirmed download the rows stay
        // selected.
        if (result!.Canceled)
        {
            _alsalioInvoiceGrid.ResetSelectedItems();
            _itemsSelected.Clear();
        }
    }
    #endregion
}
