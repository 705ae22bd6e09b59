/*
 * String constants for table headings, nested so that callers write
 * SettlementConts.TableHeadings.AEMO.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

/// <summary>
/// Constants for shared settlement data
/// </summary>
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
