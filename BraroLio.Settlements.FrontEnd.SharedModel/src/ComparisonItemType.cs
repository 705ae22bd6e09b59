/*
 * Lists the comparison item kinds. Values run from zero in declared order, so reordering renumbers
 * them.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public enum ComparisonItemType
{
    Sites,
    Metered,
    Rm21Report,
    Rm16Report,
    RawCost,
    AvgPrice,
    Ufe,
    UfeCost,
    UfePrice,
    Total,
    TotalDollars,
    TotalAvgPrice,
    Dollars,
    Volume
}
