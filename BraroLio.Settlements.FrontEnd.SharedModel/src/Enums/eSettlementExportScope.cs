/*
 * Export scope with explicit values: Global is 1 and Participant is 100.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel.Enums
{
    public enum eSettlementExportScope
    {
        Global=1,
        Participant=100
    }
}
