/*
 * Checks the business-day calculator against one market whose calendar 2 lists 25 Dec 2025 as a
 * non-business day, with the repository held in memory through FakeCoreRepo.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service;
using MockQueryable;

namespace BraroLio.Tests.Service;

public class BusinessDayCalculatorServiceTests
{
    private static BusinessDayCalculatorService Calculator()
    {
        // BuildMock makes the lists usable by async query operators, which a plain AsQueryable
        // list does not support.
        var markets = new List<Market> { new() { MarketId = 1, CalendarId = 2, TimeZoneRegion = "AEST" } };
        var days = new List<CalendarDay> { new() { CalendarId = 2, CalendarDate = new DateTime(2025, 12, 25) } };
        var repo = FakeCoreRepo.Create(
            ("Markets", new FakeSet<Market>(markets, markets.BuildMock())),
            ("CalendarDays", new FakeSet<CalendarDay>(days, days.BuildMock())));
        return new BusinessDayCalculatorService(repo, new DateTimeProvider());
    }

    /// <summary>
    /// 24 Dec 2025 is a Wednesday, 25 Dec is the market's calendar day, and 27 Dec is a Saturday.
    /// </summary>
    [Theory]
    [InlineData("2025-12-24", true)]
    [InlineData("2025-12-25", false)]
    [InlineData("2025-12-27", false)]
    public async Task Weekends_and_calendar_days_of_the_market_are_not_business_days(string day, bool expected)
    {
        Assert.Equal(expected, await Calculator().IsTodayABusinessDayAsync(1, DateTime.Parse(day)));
    }

    [Fact]
    public async Task Force_nomination_counts_business_days_back_from_the_period_end()
    {
        // From Monday 29 Dec, counting three business days back skips the weekend and 25 Dec,
        // giving 26, 24, then 23 Dec.
        Assert.Equal(new DateOnly(2025, 12, 23),
            await General.CalculateForceNomination(3, 1, new DateTime(2025, 12, 29), Calculator()));
    }

    [Fact]
    public void Time_zone_regions_are_read_by_name_and_unknown_ones_refused()
    {
        // Padding and case are ignored when the name is read, and an unknown name throws.
        Assert.Equal(TimeZoneRegions.AEST, Calculator().GetTimeZoneRegion(" aest "));
        Assert.Throws<ArgumentException>(() => Calculator().GetTimeZoneRegion("Mars"));
    }
}
