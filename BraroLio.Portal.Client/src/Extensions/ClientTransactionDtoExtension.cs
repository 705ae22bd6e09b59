using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Provides extension methods for working with transaction-related data transfer objects (DTOs)
/// in the BraroLio.Portal.Client project. These methods simplify the transformation of
/// user interface data, such as filters and table states, into backend-compatible object
/// representations, enabling seamless integration with the server-side API.
/// </summary>
public static class ClientTransactionDtoExtension
{
    /// <summary>
    /// Converts a list of filter items and optional table state into a <see cref="TransactionQueryDto"/> object.
    /// This extension method is used to prepare query data for server-side processing based on the
    /// user's filter configuration and grid state.
    /// </summary>
    /// <param name="filterItems">The list of filter items representing user-defined criteria for querying transactions.</param>
    /// <param name="state">An optional table state, including pagination and sorting settings, for constructing the query.</param>
    /// <returns>Returns a <see cref="TransactionQueryDto"/> instance populated with the pagination, sorting, and search parameters.</returns>
    public static TransactionQueryDto ToTransactionQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState? state = null)
    {
        // Initialize the query DTO with basic pagination and sorting attributes
        // default to typical boundaries if the table state is not provided
        var queryDto = state != null 
            ? new TransactionQueryDto
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) 
                    ? string.Empty 
                    : state.SortDirection == SortDirection.Descending 
                        ? state.SortLabel + " DESC" 
                        : state.SortLabel + " ASC",
            }
            : new TransactionQueryDto
            {
                PageNum = 1,
                PageSize = Options.MaxPageSize,
                OrderBy = string.Empty,
            };

        // Return the basic query if no filter items are present
        if (filterItems == null || filterItems.Count == 0)
        {
            // With no filters the result still carries the paging defaults, including the single
            // large page when no table state is given.
            return queryDto;
        }
        
        // Apply search filter if present
        var searchItem = filterItems.FirstOrDefault(f => f.Type == "search");
        if (searchItem != null)
        {
            queryDto.Search = searchItem.ToSingleLine();
        }

        // Only the "search" filter is read for transactions; other filter types in the list are
        // ignored.
        return queryDto;
    }

    /// <summary>
    /// Converts a <see cref="TransactionViewModel"/> into a <see cref="TransactionDownloadRequestItemDto"/>
    /// to be used in generating download requests within the BraroLio.Portal.Client project.
    /// </summary>
    /// <param name="transactionViewModel">The <see cref="TransactionViewModel"/> instance containing transaction data.</param>
    /// <returns>A populated <see cref="TransactionDownloadRequestItemDto"/> instance containing the necessary transaction details for processing downloads.</returns>
    public static TransactionDownloadRequestItemDto ToTransactionDownloadRequestItemDto(
        this TransactionViewModel transactionViewModel)
    {
        // A null TransactionRef becomes an empty string, and a null Type becomes the default value
        // of its underlying type.
        return new TransactionDownloadRequestItemDto
        {
            TransactionNumber = transactionViewModel.TransactionRef ?? string.Empty,
            TransactionType = transactionViewModel.Type.GetValueOrDefault()
        };
    }
}
