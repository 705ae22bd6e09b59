namespace BraroLio.Common.Enums;

/// <summary>
/// The kind of chart used to plot a series.
/// </summary>
public enum PlotChartType
{
    BarChart,
    LineChart,
    AreaChart
}
