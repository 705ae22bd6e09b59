/*
 * Comparison items implicitly numbered from Sites (0) to TotalAvgPrice (11); inserting or
 * reordering members renumbers them.
 */
namespace BraroLio.Portal.Model.Enums
{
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
        TotalAvgPrice
    }
}
