/*
 * Groups interval reads and cumulative register reads into two separate lists.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class MeterData
{
  public List<IntervalMeterDataRead> IntervalData { get; set; } = [];
  public List<CumulativeMeterDataRead> CumulativeData { get; set; } = [];
}
