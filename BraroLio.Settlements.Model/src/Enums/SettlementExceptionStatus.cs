/*
 * Status codes for a settlement exception, spaced apart, from New (0) to Failed (90).
 */
namespace BraroLio.Settlements.Model.Enums
{
    public enum SettlementExceptionStatus
    {
        New= 0,
        Skipped= 10,
        Processing=  20,
        Processed= 50,
        Failed= 90
    }
}
