/*
 * Checks the settlement calendar helpers. The tests cover the month-end Saturday for a date, the
 * next run version and its due date for a week, a week's case number taken from its participants,
 * and acceptance of a past creation time by the exception update validator.
 */
using BraroLio.Settlements.Model;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Helpers;
using BraroLio.Settlements.Model.Interfaces.Services;

namespace BraroLio.Tests.Settlements;

public class SettlementDateHelperTests
{
    /// <summary>
    /// 31 Mar 2024 is a Sunday and maps to Saturday 30 Mar. Saturday 30 Mar itself maps back to 24
    /// Feb. 10 Jan maps to 30 Dec 2023.
    /// </summary>
    [Theory]
    [InlineData("2024-03-31", "2024-03-30")]
    [InlineData("2024-03-30", "2024-02-24")]
    [InlineData("2024-01-10", "2023-12-30")]
    public void The_settlement_month_ends_on_the_last_saturday_already_passed(string date, string monthEnd)
    {
        Assert.Equal(DateOnly.Parse(monthEnd), SettlementDateHelper.GetSettlementMonthEndDate(null, DateOnly.Parse(date)));
    }

    [Fact]
    public void The_next_version_is_the_first_run_not_yet_produced_whose_date_is_ahead()
    {
        // All dates are offsets from today, so the expectations hold whenever the test runs.
        var today = DateTime.Now.Date;
        DateTime prelim = today.AddDays(5), final = today.AddDays(20), rev1 = today.AddDays(60), rev2 = today.AddDays(120);

        var weekEnd = today.AddDays(2);
        // While the week end is still ahead and the run is Pending, the next version is Estimated,
        // due the day after the week end.
        Assert.Equal("Estimated", SettlementCalendarHelper.GetNextVersion(weekEnd, prelim, final, rev1, rev2, SettlementRunStatus.Pending));
        Assert.Equal(weekEnd.AddDays(1), SettlementCalendarHelper.GetNextVersionDue(weekEnd, prelim, final, rev1, rev2, SettlementRunStatus.Pending));

        weekEnd = today.AddDays(-3);
        Assert.Equal("Preliminary", SettlementCalendarHelper.GetNextVersion(weekEnd, prelim, final, rev1, rev2, SettlementRunStatus.Estimate));
        // From Prelim the next version is Final, due on the final date.
        Assert.Equal("Final", SettlementCalendarHelper.GetNextVersion(weekEnd, prelim, final, rev1, rev2, SettlementRunStatus.Prelim));
        Assert.Equal(final, SettlementCalendarHelper.GetNextVersionDue(weekEnd, prelim, final, rev1, rev2, SettlementRunStatus.Prelim));

        var past = today.AddDays(-1);
        // With the preliminary, final and first revision dates all in the past, an Estimate run's
        // next version is Revision 2.
        Assert.Equal("Revision 2", SettlementCalendarHelper.GetNextVersion(weekEnd, past, past, past, rev2, SettlementRunStatus.Estimate));
    }

    [Fact]
    public void A_week_without_participants_has_no_case_number()
    {
        var week = new SettlementWeekDetails();
        Assert.Equal(0, week.CaseNumber);

        week.ParticipantDetails.AddRange([new() { CaseNumber = 1001 }, new() { CaseNumber = 1004 }]);
        // The expected 1004 here is both the last and the largest case number added.
        Assert.Equal(1004, week.CaseNumber);
    }

    [Fact]
    public void An_exception_update_may_carry_its_past_creation_time()
    {
        // The fixed creation time lies in the past.
        var update = new SettlementExceptionUpdateDto { ExceptionCreatedUtc = new DateTime(2025, 3, 4, 9, 0, 0, DateTimeKind.Utc) };
        Assert.True(new SettlementExceptionUpdateDtoValidator().Validate(update).IsValid);
    }
}
