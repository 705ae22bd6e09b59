/*
 * Holds optional chart settings for one data series: measure, unit, graph number and type,
 * channels, Y axis and colouring.
 */
namespace BraroLio.Portal.Model.Interface;

public class DataPointSeriesConfiguration
{
    public string? Measure { get; set; }
    public string? Unit { get; set; }
    public int? GraphNumber { get; set; }
    public string[]? Channels { get; set; }
    public string? GraphType { get; set; }
    public string? YAxis { get; set; } // Left, Right
    public string? ColourBy { get; set; }

}
