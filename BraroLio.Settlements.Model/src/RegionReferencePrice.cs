/*
 * Holds one region's price for a period and run, with no date attached.
 */
namespace BraroLio.Settlements.Model;

public class RegionReferencePrice
{
  public int PeriodId { get; set; }
  public int RunNo { get; set; }
  public string RegionId { get; set; } = string.Empty;
  public decimal RRP { get; set; }
}
