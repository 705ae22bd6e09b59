/*
 * Shows one account's transactions as payment rows in a paged grid with a transaction-date filter,
 * and lets the user download the filtered rows as a CSV file. OnInitializedAsync hands
 * GetTableDataAsync and GoToExport to the grid as callbacks, so the grid decides when data is
 * fetched or exported. The render tree is built in code: a secured wrapper, then the grid with
 * header, filter and row templates whose sequence numbers are fixed per position. The date filter
 * acts on the grid through the component reference captured on render, and both fetch paths map
 * service items through ToPaymentViewModel.
 */
using BlazorDownloadFile;
using CsvHelper;
using CsvHelper.TypeConversion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Globalization;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

[Authorize]
public class AccountPayments: ComponentBase
{ 
    /// <summary>
    /// OrgCode and AccountNumber select the account queried; PortalService arrives from the parent
    /// as a parameter rather than through injection.
    /// </summary>
    [Parameter]
    public string OrgCode{ get; set; } = string.Empty;
    [Parameter]
    public string AccountNumber{ get; set; } = string.Empty;
    [Parameter]
    public IService PortalService{ get; set; } = default!;
    [Inject]
    protected IBlazorDownloadFileService BlazorDownloadFileService { get; set; } = default!;

    /// <summary>
    /// Assigned in OnInitializedAsync, before the first render passes it to the grid.
    /// </summary>
    private AlsalioGridPageParameters<PaymentViewModel> _gridPageParameters = default!;
    private AlsalioGridPage<PaymentViewModel>? _alsalioGridPage;
    private AlsalioGridFilter? _alsalioGridFilterTransactionDate;
    protected override async Task OnInitializedAsync()
    {
        _gridPageParameters = new AlsalioGridPageParameters<PaymentViewModel>()
        {
            ServerDataApiAsync = GetTableDataAsync,
            ExportButtonText = "Download", 
            ExportAsync = GoToExport,
        };
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Grid callback for each page: the table state and the active filter items become one
    /// transaction query. The service's TotalCount, not the number of rows returned, becomes
    /// TotalItems so the grid can page over the whole set. A missing org or account gives an empty
    /// table without calling the service.
    /// </summary>
    private async Task<TableData<PaymentViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        if(OrgCode == null || AccountNumber == null)
        {
            return new TableData<PaymentViewModel>();
        }
        var queryData = await PortalService!.Org[OrgCode].Account[AccountNumber].Transactions.ListAsync(filterItems.ToTransactionQueryDto(state));
        var transactions = queryData.Items.Select(ToPaymentViewModel).ToList();
        if(transactions.Any())
        {
            // Requests a re-render of this tab only when the page holds at least one row.
            StateHasChanged();
        }
        return new TableData<PaymentViewModel>()
        {
            TotalItems = queryData.TotalCount,
            Items = transactions,
        };
    }


    /// <summary>
    /// A cleared date (null) removes the "TransactionDate" item, while any other date adds an item
    /// under that same type key with the date as its single value. The grid reloads in both cases.
    /// ClearFilterItem comes from the filter reference captured in BuildFilters, which is set once
    /// that filter has rendered.
    /// </summary>
    private Task OnFilterValueChanged_TransactionDate(DateTime? value)
    {
        if(value == null)
        {
            _alsalioGridPage?.RemoveFilterItem("TransactionDate");
        }
        else
        {
            _alsalioGridPage?.AddFilterItem(
                new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string>{value.Value.ToAlsalioLocalDate()},
                    Type = "TransactionDate",
                    ClearFilterItem = _alsalioGridFilterTransactionDate!.ClearFilterItem
                });
        }
        _alsalioGridPage?.ReloadGrid();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds the query from the filter items alone, without the TableState the grid fetch passes,
    /// maps rows as the grid does and downloads them as CSV text. When the query returns no rows,
    /// no file is produced.
    /// </summary>
    private async Task GoToExport(List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        if(OrgCode == null || AccountNumber == null)
        {
            return;
        }
        var queryData = await PortalService!.Org[OrgCode].Account[AccountNumber].Transactions.ListAsync(filterItems.ToTransactionQueryDto());
        var transactions = queryData.Items.Select(ToPaymentViewModel).ToList();

        if(transactions.Any())
        {
            // For example, account 1234 gives Payment-1234-yyyyMMdd.csv with today's digits in
            // place of the pattern.
            string fileName = $"Payment-{AccountNumber}-{DateTime.Now.ToLocalTime():yyyyMMdd}.csv";

            // The three writers are disposed in reverse order of declaration, so the CSV writer
            // finishes before the streams beneath it.
            await using var memoryStream = new MemoryStream();
            await using var streamWriter = new StreamWriter(memoryStream);
            await using var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture);
            // Dates in the file use the same dd/MM/yyyy pattern as the grid rows; registering it
            // for DateTime? as well covers nullable members, while InvariantCulture governs other
            // values.
            var dateConverterOptions = new TypeConverterOptions { Formats = new[] { "dd/MM/yyyy" } };
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime>(dateConverterOptions);
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(dateConverterOptions);

            await csvWriter.WriteRecordsAsync(transactions);
            // Flushing pushes buffered text through to the memory stream; without it the array
            // read below could miss the last records.
            await csvWriter.FlushAsync();
            memoryStream.Position = 0;
            // StreamWriter's default encoding is UTF-8, so decoding with UTF-8 gives back the
            // written text.
            var fileContent = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            await BlazorDownloadFileService.DownloadFileFromText(fileName, fileContent, System.Text.Encoding.UTF8, "text/csv");

        }
    }

    /// <summary>
    /// The grid is rendered only as the child content of AlsalioSecurePage, which receives the
    /// organisation, the "/org/finance" resource and read permission, so these checks wrap
    /// everything this tab shows.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/finance");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildGridPage);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each template owns a fixed sequence range: header 9 to 28, filters 29 to 34, rows 35 to 54
    /// and the reference capture 55, so helper calls never reuse a number.
    /// </summary>
    private void BuildGridPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioGridPage<PaymentViewModel>>(5);
        builder.AddComponentParameter(6, "Elevation", 0);
        builder.AddComponentParameter(7, "GridPageParameters", _gridPageParameters);
        builder.AddComponentParameter(9, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)BuildHeader);
        builder.AddComponentParameter(29, "AlsalioGridFilterContentTemplate", (RenderFragment)BuildFilters);
        // Each item gets a fragment that renders its cells through BuildRow.
        builder.AddComponentParameter(35, "AlsalioGridPageRowContentTemplate", (RenderFragment<PaymentViewModel>)(item => rowBuilder => BuildRow(rowBuilder, item)));
        // The reference is only set after the first render, which is why the filter handler uses
        // null-conditional calls on _alsalioGridPage.
        builder.AddComponentReferenceCapture(55, value => _alsalioGridPage = (AlsalioGridPage<PaymentViewModel>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each column takes three sequence numbers from its base (component, title, sort label), and
    /// the bases step by four so the ranges never overlap; each sort label reaches the grid header
    /// as written.
    /// </summary>
    private static void BuildHeader(RenderTreeBuilder builder)
    {
        AddHeaderColumn(builder, 10, "Invoice Number", "InvoiceNumber");
        AddHeaderColumn(builder, 14, "Transaction Date", "DueDate");
        AddHeaderColumn(builder, 18, "Note", "StartDate");
        AddHeaderColumn(builder, 22, "Amount", "Amount");
        AddHeaderColumn(builder, 26, "Account Balance", "Balance");
    }

    private static void AddHeaderColumn(RenderTreeBuilder builder, int sequence, string title, string sortLabel)
    {
        builder.OpenComponent<AlsalioGridTh<PaymentViewModel>>(sequence);
        builder.AddComponentParameter(sequence + 1, "ColumnTitle", title);
        builder.AddComponentParameter(sequence + 2, "SortLabel", sortLabel);
        builder.CloseComponent();
    }

    private void BuildFilters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioGridFilter>(30);
        builder.AddComponentParameter(31, "FilterType", AlsalioGridFilterType.DateTime);
        builder.AddComponentParameter(32, "Label", "Transaction Date");
        builder.AddComponentParameter(33, "DateChanged", new Func<DateTime?, Task>(OnFilterValueChanged_TransactionDate));
        builder.AddComponentReferenceCapture(34, value => _alsalioGridFilterTransactionDate = (AlsalioGridFilter)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Cells use bases 36 to 52 in steps of four, in the same order as the header; a null date or
    /// amount gives a null DataValue rather than text.
    /// </summary>
    private static void BuildRow(RenderTreeBuilder builder, PaymentViewModel paymentViewModel)
    {
        AddDataCell(builder, 36, "InvoiceNumber", paymentViewModel.InvoiceNumber);
        AddDataCell(builder, 40, "TransactionDate", paymentViewModel.TransactionDate?.ToString("dd/MM/yyyy"));
        AddDataCell(builder, 44, "Note", paymentViewModel.Note);
        AddDataCell(builder, 48, "Amount", FormatCurrency(paymentViewModel.Amount));
        AddDataCell(builder, 52, "Balance", FormatCurrency(paymentViewModel.Balance));
    }

    private static void AddDataCell(RenderTreeBuilder builder, int sequence, string label, string? value)
    {
        builder.OpenComponent<AlsalioGridTd>(sequence);
        builder.AddComponentParameter(sequence + 1, "DataLabel", label);
        builder.AddComponentParameter(sequence + 2, "DataValue", value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses Australian currency rules whatever the browser's culture, e.g. 1234.5 becomes
    /// "$1,234.50"; null stays null.
    /// </summary>
    private static string? FormatCurrency(decimal? value)
    {
        return value?.ToString("C", CultureInfo.CreateSpecificCulture("en-au"));
    }

    /// <summary>
    /// A transaction as a row of this tab: its reference as the invoice number, its note's title
    /// and what is still outstanding on it as the balance.
    /// </summary>
    private static PaymentViewModel ToPaymentViewModel(TransactionItemDto item) => new()
    {
        InvoiceNumber = item.TransactionRef,
        TransactionDate = item.Date,
        Note = item.Note?.Title,
        Amount = item.Amount,
        Balance = item.Outstanding,
    };
}
