/*
 * Builds report queries for paged grids or full exports, and maps aged debt rows into view models.
 * A shared private builder sets paging, ordering, the report name and the search text. The aged
 * debt builder then adds its own filters and serializes them as JSON into the query's Where
 * string. Rows are converted one at a time, and missing text and numbers become empty strings and
 * zeros.
 */
using System.Text.Json;
using BraroLio.Common;
using BraroLio.Portal.Client.Pages.Report;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.Report;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using MudBlazor;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientReportDtoExtension
{
    /// <summary>
    /// With no table state, everything is fetched in one page of up to 1000 rows (the query
    /// validator's limit), for example for an export. The report name is always set.
    /// </summary>
    private static ReportQueryDto ToReportQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, string reportName, TableState? state = null)
    {
        // With state, Page 0 maps to PageNum 1, and a sort label gives "label ASC" or "label
        // DESC".
        var dto = state is not null
            ? new ReportQueryDto
            {
                ReportName = reportName,
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                    state.SortDirection == SortDirection.Descending ? $"{state.SortLabel} DESC" :
                    $"{state.SortLabel} ASC"
            }
            : new ReportQueryDto
            {
                PageNum = 1,
                PageSize = Options.MaxPageSize,
                OrderBy = string.Empty,
                ReportName = reportName
            };
        if (filterItems == null || filterItems.Count == 0) return dto;
        
        // The search text comes from the first item whose Type is exactly "search".
        var searchFilter = filterItems.FirstOrDefault(f => f.Type == "search");
        if (searchFilter != null)
        {
            dto.Search = searchFilter.ToSingleLine();
        }

        return dto;
    }
    
    public static ReportQueryDto ToAgedDebtQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, string reportName, TableState? state = null)
    {
        var dto = ToReportQueryDto(filterItems, reportName, state);
        // The shared builder has already handled paging and search, so with no filter items the
        // query goes out with no Where value.
        if (filterItems == null || filterItems.Count == 0) return dto;
        
        // Each aged debt filter comes from the first item whose Type matches its AgedDebt
        // constant, and an absent filter gives null.
        var accBalFilter = filterItems.FirstOrDefault(n => n.Type == AgedDebt.AccountBalanceNameFilter)?.ToSingleLine();
        var overdue      = filterItems.FirstOrDefault(n => n.Type == AgedDebt.OverDueNameFilter)?.ToSingleLine();
        var fromDate     = filterItems.FirstOrDefault(n => n.Type == AgedDebt.InvoiceBilledFromFilter)?.ToSingleLine();
        var toDate       = filterItems.FirstOrDefault(n => n.Type == AgedDebt.InvoiceBilledToFilter)?.ToSingleLine();

        // A blank filter becomes a null property. The overdue choice is looked up in
        // AgedDebt.OverDues and written as its two bounds joined by a dash, so a pair of 1 and 30
        // gives "1-30". The balance choice is looked up in AgedDebt.AccountBalanceFilter, and the
        // dates pass through ToUtcDate.
        ReportAgedDebtQueryDto reportAgedDebtQueryDto = new()
        {
            DayOverdue = string.IsNullOrWhiteSpace(overdue) 
                ? null 
                : AgedDebt.OverDues.GetValueOrDefault(overdue) is var rangeValue 
                    ? $"{rangeValue.Item1}-{rangeValue.Item2}" 
                    : null,
            AccountBalance = string.IsNullOrWhiteSpace(accBalFilter) ? null : AgedDebt.AccountBalanceFilter.GetValueOrDefault(accBalFilter),
            LastInvoiceBilledFromDate = string.IsNullOrWhiteSpace(fromDate) ? null : fromDate.ToUtcDate(),
            LastInvoiceBilledToDate = string.IsNullOrWhiteSpace(toDate) ? null : toDate.ToUtcDate()
        };
        
        // The aged debt criteria are carried as one JSON string in Where rather than as typed
        // fields.
        dto.Where = JsonSerializer.Serialize(reportAgedDebtQueryDto);
        return dto;
    }

    /// <summary>
    /// A null row returns null even though the return type is not nullable, so callers must check
    /// the result. The dates and the last invoice total are copied as they are, nulls included.
    /// </summary>
    public static AgedDebtReportViewModel ToAgedDebtReportViewModel(this ReportAgedDebtItemDto? reportItemDto)
    {
        if (reportItemDto is null)
            return default!;
        return new AgedDebtReportViewModel()
        {
            AccountNumber = reportItemDto.AccountNumber ?? string.Empty,
            SiteCode = reportItemDto.SiteCode ?? string.Empty,
            SupplyAddress = reportItemDto.SupplyAddress ?? string.Empty,
            AccountName = reportItemDto.AccountName ?? string.Empty,
            State = reportItemDto.State ?? string.Empty,
            AccountBalance = reportItemDto.AccountBalance ?? 0 ,
            DaysOverdue = reportItemDto.DaysOverdue ?? 0 ,
            InvoiceNumber = reportItemDto.LastInvoiceNumber ?? string.Empty,
            LastInvoiceBilledFromDate = reportItemDto.LastInvoiceBilledFromDate,
            LastInvoiceBilledToDate = reportItemDto.LastInvoiceBilledToDate,
            LastInvoiceIssueDate = reportItemDto.LastInvoiceIssueDate,
            LastInvoiceTotal = reportItemDto.LastInvoiceTotal,
        };
    }
}
