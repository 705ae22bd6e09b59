/*
 * Holds a region's price for one settlement date and period.
 */
using System;

namespace BraroLio.Settlements.Model;

public class RrpProfile
{
  public DateTime SettlementDate { get; set; }
  public int PeriodId { get; set; }
  public string RegionId { get; set; } = string.Empty;
  public decimal RRP { get; set; }

  /// <summary>
  /// Builds the key from the class name, case id and RegionId, joined by hyphens. Rows that differ
  /// only by date or period therefore share one key.
  /// </summary>
  public string KeyValue(int caseId)
  => $"{nameof(RrpProfile)}-{caseId}-{RegionId} ";
}
