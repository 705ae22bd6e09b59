/*
 * Builds a ResourceQueryDto from grid state and filter items for the resource list, and maps each
 * ResourceItemDto to a ResourceViewModel with its parent's id and name.
 */
using BraroLio.Common;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Resource;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientResourceDtoExtension
{
    /// <summary>
    /// MudBlazor's zero-based Page becomes a one-based PageNum. Sorting becomes "label ASC" or
    /// "label DESC", or stays empty without a label. Only the first item whose Type is exactly
    /// "search" is used.
    /// </summary>
    public static ResourceQueryDto ToResourceQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        var dto = new ResourceQueryDto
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
    
    public static ResourceViewModel ToResourceViewModel(this ResourceItemDto resourceItemDto)
    {
        // The DTO's ParentResourceId and ParentResourceName land in ResourceParentId and
        // ResourceParentName.
        return new ResourceViewModel
        {
            ResourceId = resourceItemDto.ResourceId,
            ResourceName = resourceItemDto.ResourceName,
            ResourceParentId = resourceItemDto.ParentResourceId,
            ResourceParentName = resourceItemDto.ParentResourceName
        };
    }
}
