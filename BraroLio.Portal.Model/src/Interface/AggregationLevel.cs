/*
 * Aggregation granularities from Raw (0) through Yearly (9); Day, Week, Month and Year alias
 * Daily, Weekly, Monthly and Yearly.
 */
namespace BraroLio.Portal.Model.Interface
{
    public enum AggregationLevel
    {
        Raw = 0,
        M5,
        M15,
        M30,
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Quarterly,
        Yearly,

        Day = Daily,
        Week = Weekly,
        Month = Monthly,
        Year = Yearly,
    }
}
