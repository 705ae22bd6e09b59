/*
 * Enumerates the chart kinds available: date-time series variants, comparisons, heat map, profile,
 * stacked bar, 3D and tree map.
 */
namespace BraroLio.Portal.Controls.Enums;

public enum ChartType
{
    DateTimeSeriesAccumulatedAreaChart,
    DateTimeSeriesAreaChart,
    DateTimeSeriesChart,
    DateTimeSeriesCompareHozChart,
    DateTimeSeriesCompareVertChart,
    HeatMapChart,
    ProfileChart,
    ProfileDistChart,
    StackedBarChart,
    ThreeDChart,
    TreeMapChart
}
