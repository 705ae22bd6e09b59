/*
 * The geographic level a comparison is grouped by: region, area or TNI.
 */
namespace BraroLio.Settlements.Model.Enums
{
    public enum GeoComparisonType
    {
        Region = 0,
        Area = 1,
        Tni = 2
    }
}
