/*
 * Fixed numeric codes for the items a comparison covers, running without gaps from 0 to 11.
 */
namespace BraroLio.Settlements.Model.Enums;

public enum ComparisonItemType
{
    Sites = 0,
    Metered = 1,
    Rm21Report = 2,
    Rm16Report = 3,
    RawCost = 4,
    AvgPrice = 5,
    Ufe = 6,
    UfeCost = 7,
    UfePrice = 8,
    Total = 9,
    TotalDollars = 10,
    TotalAvgPrice = 11
}
