/*
 * Builds an OrgQueryDto from grid state and an optional search filter, and maps each OrgItemDto to
 * an OrgViewModel with its id, name and code.
 */
using BraroLio.Common;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientOrgDtoExtension
{
    /// <summary>
    /// Page 0 of the table becomes PageNum 1. A sort label with descending direction gives "label
    /// DESC" and otherwise "label ASC", and no label leaves OrderBy empty. Only the first item
    /// typed exactly "search" sets Search.
    /// </summary>
    public static OrgQueryDto ToOrgQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        var dto = new OrgQueryDto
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

        return dto;
    }
    
    public static OrgViewModel ToOrgViewModel(this OrgItemDto orgItemDto)
    {
        return new OrgViewModel
        {
            OrgId = orgItemDto.OrgId,
            OrgName = orgItemDto.OrgName,
            OrgCode = orgItemDto.OrgCode
        };
    }
}
