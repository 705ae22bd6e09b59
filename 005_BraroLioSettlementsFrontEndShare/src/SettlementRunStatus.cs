namespace BraroLio.Settlements.FrontEnd.SharedModel;
using System.ComponentModel;
using BraroLio.Portal.Model;

/// <summary>
/// Run status of a settlement; Pending and None both display as "N/A".
/// </summary>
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
    /// None is 255, well clear of the ordered run values, so new statuses can be added before it.
    /// </summary>
    [Description("N/A")]
    None = 255
}

/// <summary>
/// Upper-case code form whose values line up one-to-one with SettlementRunStatus.
/// </summary>
public enum EnumCaseRunstatusCode
{
    PENDING,
    ESTIMATE,
    PRELIM,
    FINAL,
    REV1,
    REV2,
    NONE = 255
}
