/*
 * Holds a narrower charge row that uses the same year-month-day date formats as the full invoice
 * line, except that ServiceDate is required here rather than nullable.
 */
using CsvHelper.Configuration.Attributes;
using System;
namespace BraroLio.Settlements.Model;

public class TaldazaLNSPAndMDPServiceCharge
{
  /// <summary>
  /// None of the strings has an initializer, so each is null until it is set.
  /// </summary>
  public string InvoiceNumber { get; set; }
  public string TaldazaNetwork { get; set; }
  [Format("yyyy-MM-dd")]
  public DateTime IssuedDate { get; set; }
  [Format("yyyy-MM-dd")]
  public DateTime DueDate { get; set; }
  public string NMI { get; set; }
  [Format("yyyy-MM-dd")]
  public DateTime TranDate { get; set; }
  public string NetworkTariffCode { get; set; }
  public string NetworkComponentCode { get; set; }
  public string LineDescription { get; set; }
  public decimal Quantity { get; set; }
  public decimal Rate { get; set; }
  public decimal AmountEx { get; set; }
  public decimal Gst { get; set; }
  public string NetworkServiceOrder { get; set; }
  public string ServiceCode { get; set; }
  [Format("yyyy-MM-dd")]
  public DateTime ServiceDate { get; set; }
}
