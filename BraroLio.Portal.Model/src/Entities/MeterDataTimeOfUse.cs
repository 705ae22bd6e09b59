/*
 * Lookup row for a time-of-use code, keyed by a byte, with flags for peak, off-peak and shoulder.
 */
namespace BraroLio.Portal.Model.Entities;

public class MeterDataTimeOfUse
{
    public byte MeterDataTimeOfUseId { get; set; }

    public string? TimeOfUseCode { get; set; }

    public bool IsPeak { get; set; }

    public bool IsOffPeak { get; set; }

    public bool IsShoulder { get; set; }
}
