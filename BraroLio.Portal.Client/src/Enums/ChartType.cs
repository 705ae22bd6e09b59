/*
 * Lists chart kinds; default integer values follow declaration order, Consumption = 0.
 */
namespace BraroLio.Portal.Client.Enums
{
    public enum ChartType
    {

        Consumption,
        Peak,
        OffPeak,
        Shoulder,
        Generation,
        Demand,
        PeakDemand,
        OffPeakDemand
    }
}
