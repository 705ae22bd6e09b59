namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// One settlement week, as returned by the ISettlementCalendar lookups.
    /// </summary>
    public interface ISettlementCalendarInstance : ISettlementReadOnlyInstance<SettlementCalendarDataDto>
    {
    }
}
