/*
 * Decides whether a date is a market business day. It loads the market and excludes weekends and
 * any date on the market's calendar. The default date is the current date in the market's time
 * zone.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service;

/// <summary>
/// Business days of a market: Monday to Friday in the market's time zone, except the dates held
/// on the market's calendar.
/// </summary>
public class BusinessDayCalculatorService : IBusinessDayCalculator
{
    private readonly ICoreRepo _coreRepo;
    private readonly IDateTimeProvider _dateTimeProvider;

    public BusinessDayCalculatorService(ICoreRepo coreRepo, IDateTimeProvider dateTimeProvider)
    {
        _coreRepo = coreRepo;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<bool> IsTodayABusinessDayAsync(int marketId, DateTime? dateToCheck = null)
    {
        var market = await _coreRepo.Markets.Items.AsNoTracking()
                         .FirstOrDefaultAsync(m => m.MarketId == marketId)
                     ?? throw new ArgumentException($"Market {marketId} not found", nameof(marketId));

        // A given dateToCheck is used as it stands, with only its time dropped. Only the default
        // of now is converted to market time. A null region becomes "", which GetTimeZoneRegion
        // rejects.
        var day = (dateToCheck ?? _dateTimeProvider.UtcNow.ToMarketTime(GetTimeZoneRegion(market.TimeZoneRegion ?? string.Empty))).Date;

        if (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday)
            return false;

        // The half-open range [day, next) matches a calendar entry whatever time of day it holds.
        var next = day.AddDays(1);
        return !await _coreRepo.CalendarDays.Items.AsNoTracking()
            .AnyAsync(d => d.CalendarId == market.CalendarId && d.CalendarDate >= day && d.CalendarDate < next);
    }

    public TimeZoneRegions GetTimeZoneRegion(string timeZone)
    {
        // IsDefined rejects numeric text such as "99", which TryParse would accept as an undefined
        // value.
        return Enum.TryParse<TimeZoneRegions>(timeZone?.Trim(), true, out var region) && Enum.IsDefined(region)
            ? region
            : throw new ArgumentException($"Time zone not supported {timeZone}", nameof(timeZone));
    }
}
