/*
 * Builds a calendar list row from a SettlementCalendar entity through an explicit cast. It carries
 * the same view fields as the calendar data DTO, plus the row's id, participant, all statement and
 * payment dates, the reconciliation flag, and the volume and cost totals. The next version label
 * and due date come from SettlementCalendarHelper using the entity's dates and current status, so
 * they depend on the day the cast runs. Unlike the data DTO, it has no meter-data-loaded flag.
 */
using BraroLio.Common.Extensions;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementCalendarItemDto
{
    public int CalendarId { get; set; }
    public DateTime PreliminaryStatementDate { get; set; }
    public DateTime FinalStatementDate { get; set; }
    public DateTime Revision1StatementDate { get; set; }
    public DateTime Revision2StatementDate { get; set; }
    public DateTime PaymentDate { get; set; }
    /// <summary>
    /// Holds the same value as CurrentCase; the cast fills both from the entity's
    /// CurrentSettlementCase.
    /// </summary>
    public int CurrentSettlementCase { get; set; }
    public bool? CheckDataReconciled { get; set; }
    /// <summary>
    /// Filled by the cast from the entity's MarkerGrossCost.
    /// </summary>
    public decimal? TotalSettlementDraveDorst { get; set; }
    /// <summary>
    /// Filled from MarketGrossMwh on the entity.
    /// </summary>
    public decimal? TotalSettlementMWh { get; set; }
    /// <summary>
    /// Filled from BillingGrossMwh on the entity.
    /// </summary>
    public decimal? TotalMeterDataMWh { get; set; }
    /// <summary>
    /// DiffMWh and PercentageDiff are copied from the entity as they are; nothing here computes
    /// them from the totals above.
    /// </summary>
    public decimal? DiffMWh { get; set; }
    public decimal? PercentageDiff { get; set; }
    /// <summary>
    /// The cast turns a null participant code on the entity into an empty string, so this is never
    /// null after a cast.
    /// </summary>
    public string ParticipantCode { get; set; } = string.Empty;


    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// A seven-day week inclusive: StartDate plus six days.
    /// </summary>
    public DateTime EndDate => StartDate.AddDays(6);
    public SettlementRunStatus CurrenRunStatusCode { get; set; }
    public string VersionText { get; set; } = string.Empty;
    public int CurrentCase { get; set; }
    public List<CaseItemDto> CaseHistory { get; set; } = [];
    public DateTime? NextVersionDueDate { get; set; }
    public string? NextVersion { get; set; }

    /// <summary>
    /// A null authorisation flag on the entity becomes false.
    /// </summary>
    public bool CheckAuthorised { get; set; }
    public string AuthorisedNote { get; set; } = string.Empty;
    public string AuthorisedUserName { get; set; } = string.Empty;
    public DateTime? AuthorisedDate { get; set; }

    public List<SettlementDiffItemDto> Comparisons { get; set; } = [];

    /// <summary>
    /// The next-version fields are computed at cast time, so the same entity can give different
    /// rows on different days.
    /// </summary>
    public static explicit operator SettlementCalendarItemDto(SettlementCalendar calendar)
    {
        var dto = new SettlementCalendarItemDto
        {
            ContractYear = calendar.ContractYear,
            WeekNo = calendar.WeekNo,
            StartDate = calendar.StartDate,
            CurrenRunStatusCode = calendar.CurrenRunStatusCode,
            VersionText = calendar.CurrenRunStatusCode.GetDescription(),
            CurrentCase = calendar.CurrentSettlementCase,
            NextVersionDueDate = SettlementCalendarHelper.GetNextVersionDue(calendar.EndDate,
                                                        calendar.PreliminaryStatementDate,
                                                        calendar.FinalStatementDate,
                                                        calendar.Revision1StatementDate,
                                                        calendar.Revision2StatementDate,
                                                        calendar.CurrenRunStatusCode),
            NextVersion = SettlementCalendarHelper.GetNextVersion(calendar.EndDate,
                                                        calendar.PreliminaryStatementDate,
                                                        calendar.FinalStatementDate,
                                                        calendar.Revision1StatementDate,
                                                        calendar.Revision2StatementDate,
                                                        calendar.CurrenRunStatusCode),
            CheckAuthorised = calendar.CheckAuthorised.GetValueOrDefault(),
            AuthorisedNote = calendar.AuthorisedNote,
            AuthorisedUserName = calendar.AuthorisedUserName,
            AuthorisedDate = calendar.AuthorisedDate,
            CalendarId = calendar.CalendarId,
            ParticipantCode = calendar.ParticipantCode ?? string.Empty,
            PreliminaryStatementDate = calendar.PreliminaryStatementDate,
            FinalStatementDate = calendar.FinalStatementDate,
            Revision1StatementDate = calendar.Revision1StatementDate,
            Revision2StatementDate = calendar.Revision2StatementDate,
            PaymentDate = calendar.PaymentDate,
            CurrentSettlementCase = calendar.CurrentSettlementCase,
            CheckDataReconciled = calendar.CheckDataReconciled ,
            TotalSettlementDraveDorst = calendar.MarkerGrossCost,
            TotalSettlementMWh = calendar.MarketGrossMwh,
            TotalMeterDataMWh = calendar.BillingGrossMwh,
            DiffMWh = calendar.DiffMWh,
            PercentageDiff = calendar.PercentageDiff,
        };

        // Replaces the default list only when the entity has history, converting each item through
        // the CaseItemDto cast; an empty history keeps the empty list.
        if (calendar.CaseHistory.Count > 0)
        {
            dto.CaseHistory = calendar.CaseHistory.Select(x => (CaseItemDto)x).ToList();
        }

        return dto;
    }
}
