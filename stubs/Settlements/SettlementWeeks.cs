// STAND-IN (market settlement service): the settlement calendar, computed with Settlements.Model's helpers.
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Helpers;
using SettlementCalendarHelper = BraroLio.Settlements.Model.Interfaces.Services.SettlementCalendarHelper;
using Run = BraroLio.Settlements.Model.Enums.SettlementRunStatus;

namespace BraroLio.Stubs.Settlements;

/// <summary>
/// Settlement weeks run Sunday to Saturday and belong to the year their Saturday falls in: a year's
/// first week starts the day after the settlement month end of its 1 January (the last Saturday of
/// the December before), its last week ends on the settlement month end of the next 1 January.
/// Statements follow the week end by business days (Monday to Friday): preliminary 5, final 18,
/// payment 20; the revisions come 20 and 30 weeks after the final.
/// </summary>
public static class SettlementWeeks
{
    public static DateTime FirstDay(int year) =>
        SettlementDateHelper.GetSettlementMonthEndDate(null, new DateOnly(year, 1, 1)).AddDays(1).ToDateTime(TimeOnly.MinValue);

    public static int Count(int year) => (int)(FirstDay(year + 1) - FirstDay(year)).TotalDays / 7;

    /// <summary>
    /// The week with its statement dates, the participant's cases held for it, the current case's
    /// figures and, as its system comment, the next version due (Settlements.Model's SettlementCalendarHelper).
    /// </summary>
    public static CalendarItem Week(Participant participant, int year, int weekNo, List<CaseDataDto> cases)
    {
        var start = FirstDay(year).AddDays(7 * (weekNo - 1));
        var end = start.AddDays(6);
        var final = BusinessDays(end, 18);
        var current = cases.OrderByDescending(x => x.LatestCase).ThenByDescending(x => x.SettlementCase).FirstOrDefault();
        var week = new CalendarItem
        {
            CalendarId = year * 100 + weekNo,
            ParticipantId = participant.ParticipantId,
            ParticipantCode = participant.ParticipantCode ?? string.Empty,
            ContractYear = year,
            Weekno = weekNo,
            Startdate = start,
            Enddate = end,
            PreliminaryStatementDate = BusinessDays(end, 5),
            FinalStatementDate = final,
            PaymentDate = BusinessDays(end, 20),
            Revision1StatementDate = final.AddDays(7 * 20),
            Revision2StatementDate = final.AddDays(7 * 30),
            Cases = cases,
        };
        if (current is not null)
        {
            week.CurrenRunStatusCode = current.RunStatusCode;
            week.CurrentBillRunNumber = current.BillRunNumber;
            week.CurrentSettlementCase = current.SettlementCase;
            week.CheckTniDataLoaded = current.CheckTniDataLoaded;
            week.CheckLevel1DataLoaded = current.CheckLevel1DataLoaded;
            week.CheckLevel2DataLoaded = current.CheckLevel2DataLoaded;
            week.CheckMeterDataLoaded = current.CheckMeterDataLoaded;
            week.CheckDataReconciled = current.CheckDataReconciled;
            week.CheckInvoiceDataLoaded = current.CheckInvoiceDataLoaded;
            week.CheckTransferPriceCalculated = current.CheckTransferPriceCalculated;
            week.CheckAuthorised = current.CheckAuthorised;
            week.TotalSettlementDraveDorst = current.TotalSettlementDraveDorst;
            week.TotalSettlementMwh = current.TotalSettlementMwh;
            week.TotalMeterDataMwh = current.TotalMeterDataMwh;
            week.DiffMwh = current.DiffMwh;
            week.PercentageDiff = current.PercentageDiff;
            week.TransferDraveDorst = current.TransferDraveDorst;
            week.OverallSettlementInvoiceAmount = current.OverallSettmenetInvoiceAmount;
            week.UserComment = current.UserComment;
        }
        var run = cases.Select(x => RunOf(x.RunStatusCode)).DefaultIfEmpty(Run.Pending).Max();
        var next = SettlementCalendarHelper.GetNextVersion(end, week.PreliminaryStatementDate, final,
            week.Revision1StatementDate, week.Revision2StatementDate, run);
        var due = SettlementCalendarHelper.GetNextVersionDue(end, week.PreliminaryStatementDate, final,
            week.Revision1StatementDate, week.Revision2StatementDate, run);
        week.SystemComment = $"Next version: {next}, due {due:yyyy-MM-dd}";
        return week;
    }

    /// <summary>
    /// A case's run status code (the front end's SettlementRunStatus) as a step of the run ladder.
    /// </summary>
    public static Run RunOf(int runStatusCode) => (SettlementRunStatus)runStatusCode switch
    {
        SettlementRunStatus.Estimate => Run.Estimate,
        SettlementRunStatus.Prelim or SettlementRunStatus.Preliminary or SettlementRunStatus.CasePreliminaryStatement => Run.Prelim,
        SettlementRunStatus.Final or SettlementRunStatus.CaseFinalStatement => Run.Final,
        SettlementRunStatus.Rev1 or SettlementRunStatus.Revision1 or SettlementRunStatus.CaseRevision1 => Run.Rev1,
        SettlementRunStatus.Rev2 or SettlementRunStatus.Revision2 or SettlementRunStatus.CaseRevision2 => Run.Rev2,
        _ => Run.Pending,
    };

    private static DateTime BusinessDays(DateTime from, int days)
    {
        var date = from;
        while (days > 0)
        {
            date = date.AddDays(1);
            if (date.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)) days--;
        }
        return date;
    }
}
