using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class NmiTotals
{
  public int SettlementCase { get; set; }
  public int SettlementWeek { get; set; }

  /// <summary>
  /// Read with a day-first date format; a year-first date in this column fails to parse.
  /// </summary>
  [Format("dd/MM/yyyy")]
  public DateTime SettlementDate { get; set; }
  public string ParticipantCode { get; set; } = string.Empty;
  public decimal DLF { get; set; }
  public string TNI { get; set; } = string.Empty;
  public string NMI { get; set; } = string.Empty;
  public decimal ConnectionPointPrice { get; set; }
  public decimal AemoMWh { get; set; }
  public decimal AemoMWhIncUFE { get; set; }
  public decimal AlsalioMWh { get; set; }
  public decimal AlsalioMWhIncUFE { get; set; }
  /// <summary>
  /// The difference columns are read as given from the file and are not computed from the AEMO and
  /// Alsalio figures here.
  /// </summary>
  public decimal DiffMWh { get; set; }
  public decimal DiffMWhIncUFE { get; set; }
  public string QualityStatus { get; set; } = string.Empty;
}
