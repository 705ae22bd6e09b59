/*
 * Read-only calendar entries, found by year, week number and participant code, or listed and
 * downloaded through the generic base contract.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ISettlementCalendar : ISettlementReadOnlyEntity<ISettlementCalendarInstance,
        SettlementCalendarDataDto,
        SettlementCalendarQueryDto,
        SettlementCalendarItemDto>
    {
        ISettlementCalendarInstance this[int year, int week, string participantCode] { get; }
    }
}
