/*
 * Holds one price row per settlement date, run, period and region, read by CsvHelper. LastChanged
 * keeps a time of day, while SettlementDate is date only.
 */
using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class RRPData
{
  [Format("yyyy-MM-dd")]
  public DateTime SettlementDate { get; set; }
  public int RunNo { get; set; }
  public int PeriodId { get; set; }
  public string RegionId { get; set; } = string.Empty;
  public decimal RRP { get; set; }

  [Format("yyyy-MM-dd HH:mm:ss")]
  public DateTime LastChanged { get; set; }
}
