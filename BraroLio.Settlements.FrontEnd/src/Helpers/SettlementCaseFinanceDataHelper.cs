/*
 * Maps a settlement status to the case id of the stage before it, looking that stage up in a list
 * of case data.
 */
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Helpers;

public static class SettlementCaseFinanceDataHelper
{
    /// <summary>
    /// Status matching is exact and case-sensitive, and the first matching case wins. An unknown
    /// status, a null list or no match returns 0.
    /// </summary>
    public static int GetRevision(string currentStatus, List<CaseDataDto>? cases)
    {
        switch (currentStatus)
        {
            case "FINAL":
                return cases?.FirstOrDefault(x => x.SettlementStatus == "PRELIMINARY")?.CaseId ??
                       0;
            case "RREV1":
                return cases?.FirstOrDefault(x => x.SettlementStatus == "FINAL")?.CaseId ?? 0;
            case "RREV2":
                return cases?.FirstOrDefault(x => x.SettlementStatus == "RREV1")?.CaseId ??
                       0;
        }

        return 0;
    }
}
