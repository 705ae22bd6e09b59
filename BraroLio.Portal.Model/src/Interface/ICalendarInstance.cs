/*
 * Handle for one calendar, exposing the product service through Products.
 */
namespace BraroLio.Portal.Model.Interface;
public interface ICalendarInstance : IEntityInstance<CalendarDataDto, CalendarUpdateDto>
{
    IProduct Products { get; }
}
