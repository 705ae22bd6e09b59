using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Provides extension methods for user DTOs in the BraroLio.Portal.Client project.
/// </summary>
/// <remarks>
/// This static class enhances functionality for handling user data transfer objects (DTOs) by adding utility methods.
/// These methods simplify tasks such as converting filter items to queries or transforming DTOs to view model formats,
/// enabling efficient and streamlined operations within the client application.
/// </remarks>
public static class ClientUserDtoExtension
{
    /// <summary>
    /// Converts a list of filter items and page state information from `MudBlazor` into a structured query
    /// representation to be used in querying users via the API.
    /// </summary>
    /// <param name="filterItems">The list of filter items that define the search criteria.</param>
    /// <param name="state">The state of the grid, including pagination, sorting, and other parameters.</param>
    /// <returns>A `UserQueryDto` object representing the query for users.</returns>
    public static UserQueryDto ToUserQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        // Initialize the query DTO with basic pagination and sorting attributes
        var queryDto = new UserQueryDto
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
            // With no filters only paging and sorting are set, so Search and OrgCode keep the
            // DTO's defaults.
            return queryDto;
        }

        // Apply search filter if present
        var searchItem =
            filterItems.FirstOrDefault(f => f.Type == "search");
        if (searchItem != null)
        {
            queryDto.Search = searchItem.ToSingleLine();
        }

        // Apply OrgCode filter if present
        var orgCodeItem =
            filterItems.FirstOrDefault(f => f.Type == "orgCode");
        // The organisation filter key is "orgCode" in camel case, unlike the capitalised keys used
        // for sites.
        if (orgCodeItem != null)
        {
            queryDto.OrgCode = orgCodeItem.ToSingleLine();
        }

        return queryDto;
    }

    /// <summary>
    /// Converts a `UserItemDto` object into a `UserViewModel` object to facilitate its use
    /// within components or views that require the view model format.
    /// </summary>
    /// <param name="userItemDto">The `UserItemDto` object to be converted into a `UserViewModel`.</param>
    /// <returns>A `UserViewModel` object containing the relevant data from the `UserItemDto`.</returns>
    public static UserViewModel ToUserViewModel(this UserItemDto userItemDto)
    {
        // Role is derived with admin taking precedence: a user flagged both IsAdmin and IsOwner is
        // shown as "Admin".
        return new UserViewModel
        {
            Name = userItemDto.Name,
            Email = userItemDto.Email,
            FirstName = userItemDto.GivenName,
            LastName = userItemDto.FamilyName,
            UserIdentifier = userItemDto.UserIdentifier,
            Mobile = userItemDto.Mobile,
            PictureUrl = userItemDto.PictureUrl,
            Orgs = userItemDto.OrgCode,
            Role = userItemDto.IsAdmin
                ? "Admin"
                : (userItemDto.IsOwner ? "Owner" : "User"),
            Status = userItemDto.Status,
            LastLogin = userItemDto.LastLogin,
            UserId = userItemDto.UserId,
            IsActive = userItemDto.IsActive,
            DefaultHome = userItemDto.DefaultHome
        };
    }

    /// <summary>
    /// Updates a given UserViewModel instance with data from a LoginDataDto object.
    /// This method maps the relevant user information from the LoginDataDto to the UserViewModel,
    /// ensuring that the user's display data is kept up-to-date after a login operation.
    /// </summary>
    /// <param name="loginDataDto">The LoginDataDto object containing user login information to be used for updating the user view model.</param>
    /// <param name="userViewModel">The UserViewModel instance to be updated with data from the LoginDataDto object.</param>
    public static void UpdateUserViewModel(this LoginDataDto loginDataDto, UserViewModel userViewModel)
    {
        // Every listed field is overwritten, including with null, so values from login data
        // replace whatever the view model held.
        userViewModel.Name = loginDataDto.UserName;
        userViewModel.FirstName = loginDataDto.GivenName;
        userViewModel.LastName = loginDataDto.FamilyName;
        userViewModel.Email = loginDataDto.Email;
        userViewModel.UserIdentifier = loginDataDto.UserIdentifier;
        userViewModel.Mobile = loginDataDto.Mobile;
        userViewModel.PictureUrl = loginDataDto.PictureUrl;
        userViewModel.Status = loginDataDto.Status;
        userViewModel.LastLogin = loginDataDto.LastLogin;
        userViewModel.LoginId = loginDataDto.LoginId;
        userViewModel.OrgList = loginDataDto.Orgs;
        // IsAdmin and IsOwner here come from the Alsalio-level admin and owner flags on the login
        // data.
        userViewModel.IsAdmin = loginDataDto.IsAlsalioAdmin;
        userViewModel.IsOwner = loginDataDto.IsAlsalioOwner;
        userViewModel.DefaultHome = loginDataDto.DefaultHome;
    }

    /// <summary>
    /// Converts a `UserDataDto` object into a `UserViewModel` object to facilitate its use
    /// within components or views that require the view model format.
    /// </summary>
    /// <param name="userDataDto">The `UserDataDto` object containing the user data to be converted.</param>
    /// <returns>A `UserViewModel` object containing data from the `UserDataDto`.</returns>
    public static UserViewModel ToUserViewModel(this UserDataDto userDataDto)
    {
        // Unlike the UserItemDto mapping, Role is not set here; IsAdmin and IsOwner are copied as
        // flags instead.
        return new UserViewModel
        {
            Name = userDataDto.UserName,
            FirstName = userDataDto.GivenName,
            LastName = userDataDto.FamilyName,
            Email = userDataDto.Email,
            UserIdentifier = userDataDto.UserIdentifier,
            Mobile = userDataDto.Mobile,
            PictureUrl = userDataDto.PictureUrl,
            Status = userDataDto.Status,
            LastLogin = userDataDto.LastLogin,
            LoginId = userDataDto.LoginId,
            OrgCode = userDataDto.OrgCode,
            OrgId = userDataDto.OrgId,
            UserId = userDataDto.UserId,
            IsAdmin = userDataDto.IsAdmin,
            IsOwner = userDataDto.IsOwner,
            IsActive = userDataDto.IsActive,
            DefaultHome = userDataDto.DefaultHome
        };
    }
}
