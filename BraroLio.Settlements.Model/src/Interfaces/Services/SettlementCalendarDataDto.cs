/*
 * Builds a flat calendar view from a SettlementCalendar entity through an explicit cast. The cast
 * copies the week's identity, the run status with its description, the authorisation fields and
 * the meter-data-loaded flag. It then asks SettlementCalendarHelper for the next version label and
 * its due date, using the entity's end and statement dates. Nullable flags on the entity become
 * false when unset. Comparisons is not filled here, so it stays an empty list until other code
 * sets it.
 */
using BraroLio.Common.Extensions;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementCalendarDataDto
{
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// Derived, not stored: the week spans seven days inclusive, so a start of 1 March gives an end
    /// of 7 March. The cast passes the entity's own EndDate to the helper, not this value.
    /// </summary>
    public DateTime EndDate => StartDate.AddDays(6);
    public SettlementRunStatus CurrenRunStatusCode { get; set; }
    public string VersionText { get; set; } = string.Empty;
    public int CurrentCase { get; set; }
    public List<CaseItemDto> CaseHistory { get; set; } = [];
    public bool MeterDataLoadedStatus { get; set; }
    public DateTime? NextVersionDueDate { get; set; }
    public string? NextVersion { get; set; }

    public bool CheckAuthorised { get; set; }
    public string AuthorisedNote { get; set; } = string.Empty;
    public string AuthorisedUserName { get; set; } = string.Empty;
    public DateTime? AuthorisedDate { get; set; }

    public List<SettlementDiffItemDto> Comparisons { get; set; } = [];

    public static explicit operator SettlementCalendarDataDto(SettlementCalendar calendar)
    {
        var dto = new SettlementCalendarDataDto
        {

            MeterDataLoadedStatus = calendar.CheckMeterDataLoaded.GetValueOrDefault(),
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
            AuthorisedDate = calendar.AuthorisedDate
        };

        // An empty history leaves the default empty list in place, so this cast never sets
        // CaseHistory to null. Each item is converted by the CaseItemDto cast.
        if (calendar.CaseHistory.Count > 0)
        {
            dto.CaseHistory = calendar.CaseHistory.Select(x => (CaseItemDto)x).ToList();
        }

        return dto;
    }
}
