/*
 * Codes for export triggers: calendar periods numbered 1 to 30, and case completion at 100.
 */
namespace BraroLio.Settlements.Model.Enums;

public enum ExportTrigger
{
    Daily = 1,
    Weekly = 10,
    MonthlEnd = 20,
    Monthly = 21,
    SettlementMonthEnd = 25,
    Annually = 30,

    CaseProcessCompletion = 100,
}
