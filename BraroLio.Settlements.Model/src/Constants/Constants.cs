/*
 * Holds string constants in nested static classes: the names of case exports, and the table
 * headings AEMO, Billed, Difference and Percentage.
 */
namespace BraroLio.Settlements.Model.Constants
{
    public static class SettlementExportConst
    {
        public static class CaseExports
        {
            public const string TniDailyTotal = "TniDailyTotal";
            public const string NmiDailyTotal = "NmiDailyTotal";
            public const string VelraniaDemand = "VelraniaDemand";
            public const string LargeVelraNiaDemandDailyNmi_ITMS = "LargeVelraNiaDemandDailyNmi_ITMS";
            public const string SS_SR_Reports = "SS_SR_Reports";
            /// <summary>
            /// Unlike the other entries, the value here is not the constant's own name but
            /// WholesaleAccrualRawData, so any code matching stored text must use that string.
            /// </summary>
            public const string SettlementReconciliationRawData = "WholesaleAccrualRawData";
        }
    }
    public static class SettlementConts
    {
        public static class TableHeadings
        {
            public const string AEMO = "AEMO";
            public const string BILLED = "Billed";
            public const string DIFFERENCE = "Difference";
            public const string PERCENTAGE = "Percentage";
        }
    }
}
