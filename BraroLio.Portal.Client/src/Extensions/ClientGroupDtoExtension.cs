/*
 * Builds group grid queries and maps group DTOs to view models. ToGroupQueryDto uses the same
 * paging and sort rules as the account and event queries. It stamps the given organisation code on
 * every query it returns.
 */
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Group;
using BraroLio.Portal.Client.ViewModel.Invitation;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientGroupDtoExtension
    {
        /// <summary>
        /// convert <see cref="List{AlsalioGridPageFilterItemViewModel}"/> to <see cref="GroupQueryDto"/>
        /// </summary>
        /// <param name="filterItems"></param>
        /// <returns></returns>
        public static GroupQueryDto ToGroupQueryDto(this List<ViewModel.General.AlsalioGridPageFilterItemViewModel>? filterItems, TableState state, string orgCode)
        {
            // OrgCode is set before the filter check, so even a query with no filters carries
            // orgCode.
            GroupQueryDto groupQueryDto = new()
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                    state.SortDirection == SortDirection.Descending ?
                        $"{state.SortLabel} DESC" :
                        $"{state.SortLabel} ASC",
                OrgCode = orgCode
            };

            // filter null or no filter, return query without filters
            if (filterItems == null || filterItems.Count == 0)
            {
                return groupQueryDto;
            }

            // search
            var s = filterItems.FirstOrDefault(f => f.Type == "search");
            // Search is the only filter read here; items of any other Type are ignored.
            if (s != null)
            {
                groupQueryDto.Search = s.ToSingleLine();
            }

            return groupQueryDto;
        }


        /// <summary>
        /// convert <see cref="GroupItemDto"/> to <see cref="GroupViewModel"/>
        /// </summary>
        /// <param name="groupItemDto"></param>
        /// <returns></returns>
        public static GroupViewModel ToGroupViewModel(this GroupItemDto groupItemDto)
        {
            // GroupName and GroupDescription are renamed to Name and Description.
            return new GroupViewModel
            {
                GroupId = groupItemDto.GroupId,
                Name = groupItemDto.GroupName,
                Description = groupItemDto.GroupDescription
            };
        }
    }
}
