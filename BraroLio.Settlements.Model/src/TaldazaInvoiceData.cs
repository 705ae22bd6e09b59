/*
 * Holds one invoice line as read by CsvHelper: invoice and transaction ids with their old
 * counterparts, tariff and component codes, service and overdue details, and the quantity, rate,
 * amount and GST figures.
 */
using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class TaldazaInvoiceData
{
  /// <summary>
  /// Every string starts empty rather than null, so an unset field reads as an empty string.
  /// </summary>
  public string TaldazaFileName { get; set; } = string.Empty;

  /// <summary>
  /// Each date here is parsed as year-month-day; CreatedDateTimeUtc is the only one that also
  /// carries a time.
  /// </summary>
  [Format("yyyy-MM-dd")]
  public DateTime TranDate { get; set; }
  public string Network { get; set; } = string.Empty;

  [Format("yyyy-MM-dd")]
  public DateTime IssuedDate { get; set; }

  [Format("yyyy-MM-dd")]
  public DateTime DueDate { get; set; }
  public string Nmi { get; set; } = string.Empty;
  public string InvoiceNumber { get; set; } = string.Empty;
  public string OldInvoiceNumber { get; set; } = string.Empty;
  public string TransactionId { get; set; } = string.Empty;
  public string OldTransactionId { get; set; } = string.Empty;
  public string NetworkTariffCode { get; set; } = string.Empty;
  public string NetworkComponentCode { get; set; } = string.Empty;
  public string ReadType { get; set; } = string.Empty;
  public string AfterHoursInd { get; set; } = string.Empty;
  public string AdjIndicator { get; set; } = string.Empty;
  public string AdjustmentReason { get; set; } = string.Empty;
  public string CompletionCode { get; set; } = string.Empty;
  public int LineNum { get; set; }
  public string OverdueInvoiceNo { get; set; } = string.Empty;

  [Format("yyyy-MM-dd")]
  public DateTime StartDate { get; set; }

  [Format("yyyy-MM-dd")]
  public DateTime EndDate { get; set; }
  public int StepNumber { get; set; }

  /// <summary>
  /// OverdueDate, ServiceDate and PrincipalAmount are nullable, so a blank cell can leave them
  /// null. The other dates must be present for parsing to succeed.
  /// </summary>
  [Format("yyyy-MM-dd")]
  public DateTime? OverdueDate { get; set; }
  public decimal? PrincipalAmount { get; set; }
  public string LineDescription { get; set; } = string.Empty;
  /// <summary>
  /// Quantity, Rate, AmountEx and Gst are stored as given. Nothing here derives AmountEx from
  /// quantity and rate, or checks Gst against it.
  /// </summary>
  public decimal Quantity { get; set; }
  public string UOM { get; set; } = string.Empty;
  public decimal Rate { get; set; }
  public decimal AmountEx { get; set; }
  public decimal Gst { get; set; }
  public string GstIndicator { get; set; } = string.Empty;
  public string NetworkServiceOrder { get; set; } = string.Empty;
  public string RetailServiceOrder { get; set; } = string.Empty;
  public string ServiceCode { get; set; } = string.Empty;

  [Format("yyyy-MM-dd")]
  public DateTime? ServiceDate { get; set; }

  [Format("yyyy-MM-dd HH:mm:ss")]
  public DateTime CreatedDateTimeUtc { get; set; }
}
