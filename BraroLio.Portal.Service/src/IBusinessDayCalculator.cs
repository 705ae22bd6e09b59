/*
 * Checks business days per market, using today when no date is given, and maps time zones to
 * regions.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service;

public interface IBusinessDayCalculator
{
    Task<bool> IsTodayABusinessDayAsync(int marketId, DateTime? dateToCheck = null);

    public TimeZoneRegions GetTimeZoneRegion(string timeZone);
}
