/*
 * Chart kinds; Bar is 0, so an unset chart type means Bar.
 */
namespace BraroLio.Portal.Model.Enums;

public enum AlsalioChartType
{
    Bar = 0,
    Pie = 1
}
