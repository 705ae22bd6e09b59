/*
 * Export triggers with explicit values. Job follows Case, so it equals 101.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel.Enums
{
    public enum eSettlementExportTrigger
    {
        Daily=1,
        Weekly=10,
        Monthly = 25,
        Case=100,
        Job
    }
}
