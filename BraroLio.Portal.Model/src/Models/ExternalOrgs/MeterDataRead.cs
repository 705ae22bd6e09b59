/*
 * Holds the site, device, channel, units, quality and change time shared by interval and
 * cumulative reads.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class MeterDataRead
{
  public string Site { get; set; } = string.Empty;
  public int DeviceNumber { get; set; }
  public int MeterNumber { get; set; }
  public string Channel { get; set; } = string.Empty;
  public string MeterSerial { get; set; } = string.Empty;
  public string MeterRegister { get; set; } = string.Empty;
  public MeterChannelType ChannelType { get; set; }
  public ReadQuality QualityCode { get; set; }
  /// <summary>
  /// Actual and Null quality both count as not estimated; every other quality code counts as
  /// estimated.
  /// </summary>
  public bool IsEstimated => QualityCode is not (ReadQuality.Actual or ReadQuality.Null);
  public MeterDataUnit Unit { get; set; }
  public MeterDataUnit RecordedUnit { get; set; }
  public DateTime LastChangedUtc { get; set; }
}
