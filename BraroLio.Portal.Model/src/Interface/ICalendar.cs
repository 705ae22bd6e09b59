namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The calendars of an org.
/// </summary>
public interface ICalendar : IEntity<ICalendarInstance, CalendarDataDto, CalendarUpdateDto, CalendarQueryDto, CalendarItemDto>
{
}
