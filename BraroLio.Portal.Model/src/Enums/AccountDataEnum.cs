/*
 * Kinds of account data a caller can request, numbered 1 to 6; the value 0 has no name.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum AccountDataEnum
    {
        MonthlyTotalsByTou = 1,
        DailyTotalsByQualityWithLastYears = 2,
        InvoiceHistory = 3,
        InvoiceBreakdown = 4,
        RawDailyData = 5,
        RawDetailedData = 6,
    }
}
