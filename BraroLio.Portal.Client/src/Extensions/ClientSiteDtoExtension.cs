using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// A static class that provides extension methods for converting DTOs (Data Transfer Objects)
/// and related models into queries or view models for use in Blazor WebAssembly applications.
/// This class is designed to enhance the flexibility and efficiency of data handling in the client-side application.
/// </summary>
/// <remarks>
/// This class plays a critical role in data transformation, making it easier to work with backend
/// data structures in client-side grid configurations, queries, and view models. It allows for seamless
/// integration between backend APIs and frontend user interface requirements.
/// </remarks>
public static class ClientSiteDtoExtension
{
    /// <summary>
    /// Converts a list of filter items and page state information from `MudBlazor` into a structured query
    /// representation to be used in querying sites via the API.
    /// </summary>
    /// <param name="filterItems">The list of filter items that define the search criteria.</param>
    /// <param name="state">The state of the grid, including pagination, sorting, and other parameters.</param>
    /// <returns>A `SiteQueryDto` object representing the query for sites.</returns>
    public static SiteQueryDto ToSiteQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        // Initialize the query DTO with basic pagination and sorting attributes
        var queryDto = new SiteQueryDto
        {
            PageNum = state.Page + 1, PageSize = state.PageSize,
            OrderBy = string.IsNullOrWhiteSpace(state.SortLabel)
                ? string.Empty
                : state.SortDirection == SortDirection.Descending
                    ? state.SortLabel + " DESC"
                    : state.SortLabel + " ASC"
        };

        // Return the basic query if no filter items are present
        if (filterItems == null || filterItems.Count == 0)
        {
            // With no filters only paging and sorting are set, so Search, LifeSupport and Network
            // keep the DTO's own defaults.
            return queryDto;
        }

        // Apply search filter if present
        var searchItem =
            filterItems.FirstOrDefault(f => f.Type == "search");
        // Only the first item of each type is used; a second "search" item in the list is ignored.
        if (searchItem != null)
        {
            // Filter type names are matched case-sensitively, so "search" and "Search" are
            // different keys.
            queryDto.Search = searchItem.ToSingleLine();
        }

        // Apply LifeSupport filter if present
        var lifeSupportItem =
            filterItems.FirstOrDefault(f => f.Type == "LifeSupport");
        if (lifeSupportItem != null)
        {
            // The LifeSupport value is converted with ToBoolean, unlike Search and Network which
            // are sent as single-line text.
            queryDto.LifeSupport = lifeSupportItem.ToBoolean();
        }

        // Apply Network filter if present
        var networkItem =
            filterItems.FirstOrDefault(f => f.Type == "Network");
        if (networkItem != null)
        {
            // Network uses a capitalised type key, matching "LifeSupport" but not the lowercase
            // "search".
            queryDto.Network = networkItem.ToSingleLine();
        }

        return queryDto;
    }

    /// <summary>
    /// Converts a `SiteItemDto` object into a `SiteViewModel` object to facilitate its use
    /// within components or views that require the view model format.
    /// </summary>
    /// <param name="siteItemDto">The `SiteItemDto` object to be converted into a `SiteViewModel`.</param>
    /// <returns>A `SiteViewModel` object containing the relevant data from the `SiteItemDto`.</returns>
    public static SiteViewModel ToSiteViewModel(this SiteItemDto siteItemDto)
    {
        // This is a field-by-field copy; Labels is assigned as the same reference, so changes to
        // it through the view model are seen through the DTO.
        return new SiteViewModel
        {
            SiteCode = siteItemDto.SiteCode,
            SiteName = siteItemDto.SiteName,
            AccountNumber = siteItemDto.AccountNumber,
            LifeSupport = siteItemDto.LifeSupport,
            Network = siteItemDto.Network,
            PhysicalAddress = siteItemDto.PhysicalAddress,
            Labels = siteItemDto.Labels
        };
    }
}
