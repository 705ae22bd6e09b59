/*
 * Builds a paged LoginQueryDto from grid state and filter items for the user list, and maps the
 * two login DTO shapes into a UserViewModel. The two DTOs fill different parts of the view model.
 * The list row carries Orgs and Role, while the single login data carries OrgList and the admin
 * and owner flags.
 */
using BraroLio.Common;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientLoginDtoExtension
{
    /// <summary>
    /// Each filter kind comes from the first item with that exact, case-sensitive Type, and a kind
    /// that is absent leaves its DTO property unset. Paging is one-based, and sorting is "label
    /// ASC" or "label DESC".
    /// </summary>
    public static LoginQueryDto ToLoginQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        var dto = new LoginQueryDto
        {
            PageNum = state.Page + 1,
            PageSize = state.PageSize,
            OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                state.SortDirection == SortDirection.Descending ? $"{state.SortLabel} DESC" :
                $"{state.SortLabel} ASC"
        };

        if (filterItems == null || filterItems.Count == 0) return dto;
        
        var searchFilter = filterItems.FirstOrDefault(f => f.Type == "search");
        if (searchFilter != null)
        {
            dto.Search = searchFilter.ToSingleLine();
        }
        
        var loginStatusFilter = filterItems.FirstOrDefault(f => f.Type == "loginStatus");
        if (loginStatusFilter != null)
        {
            // Every value of the loginStatus filter becomes one list entry. The result of TryParse
            // is not checked, so a value that does not parse adds the default value of
            // LoginStatus.
            var loginStatusList = new List<LoginStatus>();
            loginStatusFilter.Values.ForEach(v =>
            {
                Enum.TryParse(v, out LoginStatus status);
                loginStatusList.Add(status);
            });

            dto.LoginStatus = loginStatusList;
        }
        
        var orgFilter = filterItems.FirstOrDefault(f => f.Type == "orgCode");
        if (orgFilter != null)
        {
            dto.OrgCode = orgFilter.ToSingleLine();
        }
        
        var roleFilter = filterItems.FirstOrDefault(f => f.Type == "role");
        if (roleFilter != null)
        {
            dto.Role = roleFilter.ToSingleLine();
        }

        return dto;
    }
    
    /// <summary>
    /// Copies a list row. Name comes from the row's Name, and GivenName and FamilyName feed
    /// FirstName and LastName.
    /// </summary>
    public static UserViewModel ToUserViewModel(this LoginItemDto loginItemDto)
    {
        return new UserViewModel
        {
        Name = loginItemDto.Name,
            FirstName = loginItemDto.GivenName,
            LastName = loginItemDto.FamilyName,
            Email = loginItemDto.Email,
            UserIdentifier = loginItemDto.UserIdentifier,
            Mobile = loginItemDto.Mobile,
            PictureUrl = loginItemDto.PictureUrl,
            Orgs = loginItemDto.Orgs,
            Role = loginItemDto.Role,
            Status = loginItemDto.Status,
            LastLogin = loginItemDto.LastLogin,
            LoginId = loginItemDto.LoginId,
            DefaultHome = loginItemDto.DefaultHome
    };
    }
    
    /// <summary>
    /// Here Name comes from UserName, the orgs go to OrgList rather than Orgs, and the admin and
    /// owner flags are set, while Role is left unset.
    /// </summary>
    public static UserViewModel ToUserViewModel(this LoginDataDto loginDataDto)
    {
        return new UserViewModel
        {
            Name = loginDataDto.UserName,
            FirstName = loginDataDto.GivenName,
            LastName = loginDataDto.FamilyName,
            Email = loginDataDto.Email,
            UserIdentifier = loginDataDto.UserIdentifier,
            Mobile = loginDataDto.Mobile,
            PictureUrl = loginDataDto.PictureUrl,
            Status = loginDataDto.Status,
            LastLogin = loginDataDto.LastLogin,
            LoginId = loginDataDto.LoginId,
            OrgList = loginDataDto.Orgs,
            IsAdmin = loginDataDto.IsAlsalioAdmin,
            IsOwner = loginDataDto.IsAlsalioOwner,
            DefaultHome = loginDataDto.DefaultHome
        };
    }
}
