/*
 * Settlement week stages from None (0) through Rev2 (5), in declaration order.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum SettlementWeekStatus
    {
        None,
        Estimated,
        Prelim,
        Final,
        Rev1,
        Rev2,
    }
}
