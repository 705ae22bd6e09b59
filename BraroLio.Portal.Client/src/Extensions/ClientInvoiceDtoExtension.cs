/*
 * Turns grid paging, sorting and filter items into an InvoiceQueryDto for an invoice request, and
 * maps each returned InvoiceItemDto into an InvoiceViewModel. The query builder can run without
 * table state, and then it asks for everything in a single page.
 */
using BraroLio.Common;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientInvoiceDtoExtension
{
    /// <summary>
    /// Without state, the query asks for page 1 with a page size of 999999 and no order.
    /// MudBlazor's Page is zero-based, so Page 0 becomes PageNum 1, and a sort label "Total" sorted
    /// descending becomes "Total DESC".
    /// </summary>
    public static InvoiceQueryDto ToInvoiceQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState? state = null)
    {
        var dto = state is not null
            ? new InvoiceQueryDto
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                    state.SortDirection == SortDirection.Descending ? $"{state.SortLabel} DESC" :
                    $"{state.SortLabel} ASC"
            }
            : new InvoiceQueryDto
            {
                PageNum = 1,
                PageSize = 999999,
                OrderBy = string.Empty,
            };

        if (filterItems == null || filterItems.Count == 0) 
            return dto;
        
        // Only the first item whose Type is exactly "search" is used, and the match is
        // case-sensitive.
        var searchFilter = filterItems.FirstOrDefault(f => f.Type == "search");
        if (searchFilter != null)
        {
            dto.Search = searchFilter.ToSingleLine();
        }

        return dto;
    }
    
    public static InvoiceViewModel ToInvoiceViewModel(this InvoiceItemDto invoiceItemDto)
    {
        // IssueDate is exposed as Date, and the other fields copy across under the same names.
        return new InvoiceViewModel
        {
            InvoiceNumber = invoiceItemDto.InvoiceNumber,
            AccountNumber = invoiceItemDto.AccountNumber,
            Date = invoiceItemDto.IssueDate,
            SiteCode = invoiceItemDto.SiteCode,
            PeriodToDate = invoiceItemDto.PeriodToDate,
            PeriodFromDate = invoiceItemDto.PeriodFromDate,
            Total = invoiceItemDto.Total,
            DueDate = invoiceItemDto.DueDate,
            Status = invoiceItemDto.Status
        };
    }
}
