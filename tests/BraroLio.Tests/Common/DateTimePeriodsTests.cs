/*
 * Checks the period enum and its helpers: GetDateTimePeriods derives a period and a count from the
 * gap between the first two set dates; aliases of a period are the same member; and the friendly
 * text uses the singular or plural by count.
 */
using BraroLio.Common.Enums;

namespace BraroLio.Tests.Common;

public class DateTimePeriodsTests
{
    [Theory]
    [InlineData("2024-01-01T00:00", "2024-01-01T00:30", DateTimePeriods.Minute, 30)]
    [InlineData("2024-01-01T00:00", "2024-01-01T02:00", DateTimePeriods.Hour, 2)]
    [InlineData("2024-01-01T00:00", "2024-01-01T01:30", DateTimePeriods.Minute, 90)]
    [InlineData("2024-01-07T00:00", "2024-01-21T00:00", DateTimePeriods.Week, 2)]
    [InlineData("2024-01-01T00:00", "2024-03-01T00:00", DateTimePeriods.Month, 2)]
    [InlineData("2024-01-01T00:00", "2025-01-01T00:00", DateTimePeriods.Year, 1)]
    public void The_gap_between_the_first_two_points_gives_the_period(string first, string second, DateTimePeriods period, int interval)
    {
        // The leading null and the point five years later show that only the first two set dates
        // count; a 90-minute gap still gives Minute and 90.
        var points = new DateTime?[] { null, DateTime.Parse(first), DateTime.Parse(second), DateTime.Parse(second).AddYears(5) };
        Assert.Equal((period, interval), points.GetDateTimePeriods());
    }

    [Fact]
    public void Spellings_of_one_period_are_the_same_member_and_the_friendly_text_uses_the_singular()
    {
        Assert.Equal(DateTimePeriods.Minute, DateTimePeriods.minutes);
        // The lower-case and abbreviated spellings sort among the others by the length of the
        // period.
        Assert.True(DateTimePeriods.none < DateTimePeriods.minute && DateTimePeriods.Qtr < DateTimePeriods.Years);
        Assert.Equal("3 quarters", DateTimePeriods.Quarters.ToFriendlyString(3));
        Assert.Equal("1 hour", DateTimePeriods.Hours.ToFriendlyString(1));
    }
}
