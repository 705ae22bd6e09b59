/*
 * Holds one meter read for a single interval: site, region, price and quality details alongside
 * the export, import and kWh figures. It has no CsvHelper format attributes, so its dates follow
 * no fixed text layout here.
 */
using System;

namespace BraroLio.Settlements.Model;

public class ProfiledBillingMeterRead
{
  public DateTime ReadDate { get; set; }
  public DateTime IntervalStart { get; set; }
  public DateTime IntervalEnd { get; set; }
  public string SwapContract { get; set; } = string.Empty;
  public int ParticipantId { get; set; }
  public string Nmi { get; set; } = string.Empty;
  public string Tni { get; set; } = string.Empty;
  public string Area { get; set; } = string.Empty;
  public string Region { get; set; } = string.Empty;
  /// <summary>
  /// Quality is nullable, so a read can carry no quality value at all.
  /// </summary>
  public int? Quality { get; set; }
  public decimal RRP { get; set; }
  public string Customer { get; set; } = string.Empty;
  public bool MeterDataEstimated { get; set; }
  public string Channel { get; set; } = string.Empty;
  public string MeterTypeCode { get; set; } = string.Empty;
  public string MeterDataAgent { get; set; } = string.Empty;
  public decimal ExportKWh { get; set; }
  public decimal ImportKWh { get; set; }
  public decimal Kwh { get; set; }
  public bool ChildSite { get; set; }
  /// <summary>
  /// This is the only nullable string here; every other string starts empty.
  /// </summary>
  public string? ParentNMI { get; set; }
  public int PeriodId { get; set; }
}
