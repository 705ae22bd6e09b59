/*
 * Holds one profile value per settlement date, period, case and area, as read by CsvHelper using
 * the date formats on the attributes.
 */
using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class ProfileData
{
  public int MarketTransactionRegisterId { get; set; }

  [Format("yyyy-MM-dd")]
  public DateTime SettlementDate { get; set; }
  public int PeriodId { get; set; }
  public int SettlementCase { get; set; }
  public string ProfileName { get; set; } = string.Empty;
  public string Area { get; set; } = string.Empty;
  public double Value { get; set; }

  /// <summary>
  /// Unlike SettlementDate, this value keeps its time of day.
  /// </summary>
  [Format("yyyy-MM-dd HH:mm:ss")]
  public DateTime LastChangedUtc { get; set; }
}
