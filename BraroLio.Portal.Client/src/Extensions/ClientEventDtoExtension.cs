/*
 * Maps the event log grid to queries and maps event DTOs to view models. ToEventQueryDto turns the
 * table state into paging and an ORDER BY style sort string, and it adds only the search filter.
 * ToEventViewModel and ToEventDetailViewModel copy list and detail DTOs, and they return null when
 * given a null DTO.
 */
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientEventDtoExtension
    {
        /// <summary>
        /// convert <see cref="List{AlsalioGridPageFilterItemViewModel}"/> to <see cref="EventQueryDto"/>
        /// </summary>
        /// <param name="filterItems"></param>
        /// <returns></returns>
        public static  EventQueryDto ToEventQueryDto(this List<AlsalioGridPageFilterItemViewModel>? filterItems, TableState state)
        {
            // Unlike the account query, state is required here. Page 0 gives PageNum 1, and label
            // "TimeStamp" sorted Descending gives "TimeStamp DESC"; any other direction gives ASC,
            // and a blank label gives an empty OrderBy.
            EventQueryDto eventQueryDto = new()
            {
                PageNum = state.Page + 1,
                PageSize = state.PageSize,
                OrderBy = string.IsNullOrWhiteSpace(state.SortLabel) ? string.Empty :
                    state.SortDirection == SortDirection.Descending ?
                        $"{state.SortLabel} DESC" :
                        $"{state.SortLabel} ASC"
            };

            // filter null or no filter, return query without filters
            if (filterItems == null || filterItems.Count == 0)
            {
                return eventQueryDto;
            }

            // search
            var s = filterItems.FirstOrDefault(f => f.Type == "search");
            // Only the first item whose Type is exactly "search" is read; items of any other Type
            // are ignored.
            if (s != null)
            {
                eventQueryDto.Search = s.ToSingleLine();
            }

            return eventQueryDto;
        }

        /// <summary>
        /// convert <see cref="EventItemDto"/> to <see cref="EventViewModel"/>
        /// </summary>
        /// <param name="event"></param>
        /// <returns></returns>
        public static EventViewModel? ToEventViewModel(this EventItemDto? @event)
        {
            // The list row's Status is filled from the DTO's Level, and the other fields keep
            // their names.
            return @event == null
                ? null
                : new EventViewModel
                {
                    Entity = @event.Entity,
                    OrgCode = @event.OrgCode,
                    TimeStamp = @event.TimeStamp,
                    LoginUser = @event.LoginUser,
                    EventId = @event.EventId,
                    Status = @event.Level,
                    Description = @event.Description
                };
        }

        /// <summary>
        /// convert <see cref="EventDataDto"/> to <see cref="EventDetailViewModel"/>
        /// </summary>
        /// <param name="event"></param>
        /// <returns></returns>
        public static EventDetailViewModel? ToEventDetailViewModel(this EventDataDto? @event)
        {
            // TimeStamp is the only value converted, by passing it through
            // ToAlsalioLocalDateAndTime. Level and SeverityLevel are both copied as-is.
            return @event == null
                ? null
                : new EventDetailViewModel
                {
                    Resource = @event.Resource,
                    Entity = @event.Entity,
                    OrgCode = @event.OrgCode,
                    ReferenceId = @event.ReferenceId,
                    TimeStamp = @event.TimeStamp.ToAlsalioLocalDateAndTime(),
                    LoginUser = @event.LoginUser,
                    EventName = @event.EventName,
                    Location = @event.Location,
                    UserIdentifier = @event.UserIdentifier,
                    EventId = @event.EventId,
                    SeverityLevel = @event.SeverityLevel,
                    Connection = @event.Connection,
                    Ip = @event.Ip,
                    Description = @event.Description,
                    Type = @event.Type,
                    HostName = @event.HostName,
                    Payload = @event.Payload,
                    Level = @event.Level
                };
        }
    }
}
