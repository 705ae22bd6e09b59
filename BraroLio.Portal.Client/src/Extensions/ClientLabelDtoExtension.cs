/*
 * Builds a LabelQueryDto from grid state and filter items, and converts labels between
 * LabelItemDto, LabelViewModel and LabelUpdateDto for listing and editing.
 */
using BraroLio.Common;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Label;
using MudBlazor;


namespace BraroLio.Portal.Client.Extensions;

public static class ClientLabelDtoExtension
{
    /// <summary>
    /// State is required here. The zero-based page becomes a one-based PageNum, and a sort label
    /// becomes "Name ASC" or "Name DESC", or stays empty when nothing is sorted.
    /// </summary>
    public static LabelQueryDto ToLabelQueryDto(this List<AlsalioGridPageFilterItemViewModel> filterItems, TableState state)
    {
        var dto = new LabelQueryDto
        {
            PageNum = state.Page + 1,
            PageSize = state.PageSize,
            OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                state.SortDirection == SortDirection.Descending ? $"{state.SortLabel} DESC" :
                $"{state.SortLabel} ASC"
        };

        if (filterItems == null || filterItems.Count == 0) return dto;
        
        // Unlike the other query builders, this one matches the search filter type without regard
        // to case, so "search" and "SEARCH" both count.
        var searchFilter = filterItems.FirstOrDefault(f => f.Type.Equals("Search", StringComparison.InvariantCultureIgnoreCase));
        if (searchFilter != null)
        {
            dto.Search = searchFilter.ToSingleLine();
        }

        return dto;
    }
    
    public static LabelUpdateDto ToLabelUpdateDto(this LabelViewModel labelViewModel)
    {
        return new LabelUpdateDto()
        {
            LabelDescription = labelViewModel.LabelDescription,
            LabelName = labelViewModel.LabelName,
            Colour = labelViewModel.Colour
        };
    }
    
    /// <summary>
    /// The DTO's LabelColor feeds the view model's Colour, which ToLabelUpdateDto sends back as
    /// Colour.
    /// </summary>
    public static LabelViewModel ToLabelViewModel(this LabelItemDto labelItemDto)
    {
        return new LabelViewModel()
        {
            LabelName = labelItemDto.LabelName,
            LabelDescription = labelItemDto.LabelDescription,
            Colour = labelItemDto.LabelColor
        };
    }
}
