namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class InvoiceRecordDto
{
  public int Id { get; set; }
  public string AccountNumber { get; set; } = string.Empty; // Site ID as defined for DMO billing/finance reports
  public string InvoiceNumber { get; set; } = string.Empty;
  public DateTime IssueDate { get; set; } // Billing Invoice Ref Date    
  public DateTime DueDate { get; set; }
  public decimal SubTotal { get; set; }
  public decimal TotalTax { get; set; }
  public decimal TotalDiscount { get; set; }
  public decimal Total { get; set; }
  public string? StatementNumber { get; set; }
  public bool IsVoided { get; set; }
  public DateTime? VoidedDate { get; set; }
  public string? VoidedStatementNumber { get; set; }
  public string? VoidedInvoiceNumber { get; set; }
  public string? InvoiceFileLocation { get; set; }
  public decimal AllocatedAmount { get; set; }
  public decimal UnAllocatedAmount { get; set; }
  public DateTime PeriodFromDate { get; set; }
  public DateTime PeriodToDate { get; set; }
  /// <summary>
  /// Counts only amounts not yet overdue. Once the balance counts as Overdue it is no longer
  /// counted here, and negative or credit balances give 0.
  /// </summary>
  public decimal UnPaidAmount =>
    IsVoided || UnAllocatedAmount < decimal.Zero || DueDate < (DateTime.UtcNow.AddHours(12)).Date
      ? 0M
      : UnAllocatedAmount > 0M
        ? UnAllocatedAmount
        : 0M;

  /// <summary>
  /// The cutoff is the UTC date twelve hours ahead, so an invoice becomes overdue from the start of
  /// the day after that date's due day.
  /// </summary>
  public decimal Overdue =>
    IsVoided || DueDate >= (DateTime.UtcNow.AddHours(12)).Date
      ? 0M
      : UnAllocatedAmount > 0M
        ? UnAllocatedAmount
        : 0M;
}
