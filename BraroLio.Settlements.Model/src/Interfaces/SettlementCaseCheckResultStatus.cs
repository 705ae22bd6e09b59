/*
 * Outcomes of a settlement case check; Unknown is 0, the default.
 */
namespace BraroLio.Settlements.Model.Interfaces;

public enum SettlementCaseCheckResultStatus
{
    Unknown,
    Error,
    NotAplic,
    Warning,
    Ignore,
    Fail,
    Pass
}
