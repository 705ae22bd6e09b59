/*
 * Pairs a chart background color with its font color string.
 */
namespace BraroLio.Portal.Controls.Helpers;

public record ChartTheme(string BgColor, string FontColor);
