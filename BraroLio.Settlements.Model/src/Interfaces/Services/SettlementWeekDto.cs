/*
 * Defines the weekly settlement shapes. SettlementWeekItemDto is a row for one contract year and
 * week. SettlementWeekQueryDto adds year, week-list and participant filters to the shared
 * QueryRequest, and its validator checks those filters. SettlementWeekDataDto is the detail view
 * for one week, holding its case history, authorisation details and comparison rows.
 */
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementWeekItemDto
{
    public int? CaseNumber { get; set; }
    public DateTime Date { get; set; }
    public int CalendarId { get; set; }
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public string Version { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime PreliminaryStatementDate { get; set; }
    public DateTime FinalStatementDate { get; set; }
    public DateTime Revision1StatementDate { get; set; }
    public DateTime Revision2StatementDate { get; set; }
    public DateTime PaymentDate { get; set; }
    public SettlementRunStatus CurrenRunStatusCode { get; set; }
    public int CurrentSettlementCase { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public bool CheckDataReconciled { get; set; }
    public bool CheckAuthorised { get; set; }
    public decimal TotalSettlementDraveDorst { get; set; }
    public decimal TotalSettlementMWh { get; set; }
    public decimal TotalMeterDataMWh { get; set; }
    /// <summary>
    /// Nullable, unlike the totals above, so a row can carry no difference value at all.
    /// </summary>
    public decimal? DiffMWh { get; set; }
    public decimal? PercentageDiff { get; set; }
}

public class SettlementWeekQueryDto : QueryRequest
{
    public int? Year { get; set; }
    public List<int>? Weeks { get; set; }
    public string? ParticipantCode { get; set; }
}

public class SettlementWeekQueryDtoValidator : AbstractValidator<SettlementWeekQueryDto>
{
    public SettlementWeekQueryDtoValidator()
    {
        // Checked only when a year is given: 2000 fails, 2001 passes, and null skips the rule
        // entirely.
        RuleFor(x => x.Year).GreaterThan(2000).LessThanOrEqualTo(int.MaxValue).When(x => x.Year.HasValue);

        // A null participant code passes, but an empty or whitespace-only string is rejected by
        // NotEmpty.
        RuleFor(x => x.ParticipantCode).NotEmpty().When(x => x.ParticipantCode != null);
    }
}

public class SettlementWeekDataDto
{
    public int Year { get; set; }
    public int WeekNumber { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// Computed as StartDate plus six days, giving a seven-day span that cannot drift from the
    /// start.
    /// </summary>
    public DateTime EndDate => StartDate.AddDays(6);
    public SettlementRunStatus StatusCode { get; set; }
    public int CurrentCase { get; set; }
    public string VersionText { get; set; } = string.Empty;
    public List<CaseItemDto> CaseHistory { get; set; } = [];
    public DateTime? NextVersionDueDate { get; set; }
    public string? NextVersion { get; set; }
    public bool Authorised { get; set; }
    public DateTime? AuthorisedDate { get; set; }
    /// <summary>
    /// The authorisation text fields default to empty strings rather than null, while
    /// AuthorisedDate stays null until it is set.
    /// </summary>
    public string AuthorisedNote { get; set; } = string.Empty;
    public string AuthorisedBy { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> Comparisons { get; set; } = [];
}
