/*
 * One case check row with its latest result, as returned by ISettlementService.GetCaseChecks. The
 * first group identifies the case and participant, and the second describes the check and its
 * display order. The last group holds the result figures, which are nullable, so a check can
 * appear with no result values.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

#region VwCaseCheckResult
/// <summary>
/// Matches v_vtng_vwCaseCheckResults (result-side + optional left-joined result).
/// </summary>
public class VwCaseCheckResultDto
{
    // Case / Participant
    public int      CaseCheckId       { get; set; }           // csrCaseCheckID
    public int      CaseId            { get; set; }           // Cast or from Results
    public int      SettlementCase    { get; set; }
    public int      ContractYear      { get; set; }
    public int      Weekno            { get; set; }
    public string   SettlementStatus  { get; set; }           // csrStatus
    public string   ParticipantCode   { get; set; }           // Cast or from Results
    public int      ParticipantId     { get; set; }

    // Check meta
    public decimal  DisplayOrder      { get; set; }
    public string   GroupName         { get; set; }
    public string   CheckCode         { get; set; }
    public string   CheckDescription  { get; set; }
    public string   CheckType         { get; set; }

    // Latest result
    public int?     CaseCheckResultId { get; set; }
    public string   Outcome           { get; set; }           // OutcomeStr (string in view)
    public decimal? SourceValue       { get; set; }
    public decimal? TargetValue       { get; set; }
    public string   Unit              { get; set; }
    /// <summary>
    /// Diff and PercentDiff are stored as given. Nothing here derives them from SourceValue and
    /// TargetValue.
    /// </summary>
    public decimal? Diff              { get; set; }
    public decimal? PercentDiff       { get; set; }
    public DateTime? LastCheckUtc     { get; set; }
    public string   Notes             { get; set; }
}
#endregion VwCaseCheckResult
