/*
 * Holds one aged-debt report row: account and site identity, the last invoice's dates and total,
 * and the overdue days and balance.
 */
using System;

namespace BraroLio.Portal.Client.ViewModel.Report;

public class AgedDebtReportViewModel
{
    public string AccountNumber { get; set; } = string.Empty;
    public string AccountName { get; set; } = string.Empty;
    public string SiteCode { get; set; } = string.Empty;
    public string SupplyAddress { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string InvoiceNumber { get; set; } = string.Empty;
    /// <summary>
    /// These last-invoice fields are nullable, so an account without an invoice leaves them empty.
    /// </summary>
    public DateTime? LastInvoiceIssueDate { get; set; }
    public DateTime? LastInvoiceBilledFromDate { get; set; }
    public DateTime? LastInvoiceBilledToDate { get; set; }
    public Decimal? LastInvoiceTotal { get; set; }
    public int DaysOverdue { get; set; }
    public decimal AccountBalance { get; set; }
}
