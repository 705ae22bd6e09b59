/*
 * Two run status enums. SettlementRunStatus carries Description attributes for display text, while
 * EnumCaseRunstatusCode holds bare codes. Both number their members from zero in declared order
 * and pin the last member to 255.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;
using System.ComponentModel;
using BraroLio.Portal.Model;

public enum SettlementRunStatus
{
    [Description("N/A")]
    Pending,
    [Description("Estimated")]
    Estimate,
    [Description("Preliminary")]
    Prelim,
    [Description("Final")]
    Final,
    [Description("Revision 1")]
    Rev1,
    [Description("Revision 2")]
    Rev2,
    /// <summary>
    /// Preliminary, Revision1 and Revision2 share display text with Prelim, Rev1 and Rev2, so the
    /// text alone cannot tell them apart.
    /// </summary>
    [Description("Preliminary")]
    Preliminary,
    [Description("Revision 1")]
    Revision1,
    [Description("Revision 2")]
    Revision2,
    [Description("Case Revision 1")]
    CaseRevision1,
    [Description("Case Revision 2")]
    CaseRevision2,
    [Description("Case Final Statement")]
    CaseFinalStatement,
    [Description("Case Preliminary Statement")]
    CasePreliminaryStatement,
    /// <summary>
    /// Interim, Replacement, Revision and Withdrawn carry no Description attribute.
    /// </summary>
    Interim,
    [Description("Pre-Final")]
    PreFinal,
    Replacement,
    Revision,
    [Description("MPB Net Reversal")]
    MpbNetReversal,
    Withdrawn,
    /// <summary>
    /// None is 255 and shows "N/A", the same text as Pending.
    /// </summary>
    [Description("N/A")]
    None = 255
}

public enum EnumCaseRunstatusCode
{
    PENDING,
    ESTIMATE,
    PRELIM,
    FINAL,
    REV1,
    REV2,
    StmAvailPrelimRun,
    StmAvailFinalRun,
    StmAvailRev1Run,
    StmAvailRev2Run,
    NoData,
    NONE = 255
}
