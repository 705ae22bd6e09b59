namespace BraroLio.Common.Enums;

/// <summary>
/// The kind of chart used to plot a series.
/// </summary>
public enum PlotChartType
{
    BarChart,
    LineChart,
    AreaChart,
    Scatter,
    ScatterLines,
    Spline,

    // Names the callers use for the members above.
    Bar = BarChart,
    bar = BarChart,
    Line = LineChart,
    line = LineChart
}
