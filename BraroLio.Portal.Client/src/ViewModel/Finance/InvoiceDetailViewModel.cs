/*
 * Turns an invoice data record into display values through an explicit cast. Issue and period
 * dates become text through the ToAlsalioLocalDate extension, while account details, amounts and
 * the payment list pass across as they are.
 */
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Finance;

public class InvoiceDetailViewModel
{
    public string InvoiceNumber { get; set; } = string.Empty;
    public string AccountNumber { get; set; } = string.Empty;
    public string? SiteCode { get; set; }
    /// <summary>
    /// Built from the two period bounds joined by " to ", each formatted the same way as IssueDate.
    /// </summary>
    public string Period { get; set; } = string.Empty;
    public string IssueDate { get; set; } = string.Empty;
    public decimal Total { get; set; }
    public decimal Outstanding { get; set; }
    /// <summary>
    /// Stays a DateTime, unlike IssueDate and Period, which are already text.
    /// </summary>
    public DateTime DueDate { get; set; }
    public decimal Overdue { get; set; }
    public List<InvoicePaymentDto> Payments { get; set; } = [];

    /// <summary>
    /// Explicit, so a cast such as (InvoiceDetailViewModel)dto is needed; the source's OverDue
    /// fills Overdue.
    /// </summary>
    public static explicit operator InvoiceDetailViewModel(InvoiceDataDto source) => new()
    {
        InvoiceNumber = source.InvoiceNumber,
        AccountNumber = source.AccountNumber,
        SiteCode = source.SiteCode,
        Period = $"{source.PeriodFromDate.ToAlsalioLocalDate()} to {source.PeriodToDate.ToAlsalioLocalDate()}",
        IssueDate = source.IssueDate.ToAlsalioLocalDate(),
        Total = source.Total,
        Outstanding = source.Outstanding,
        DueDate = source.DueDate,
        Overdue = source.OverDue,
        Payments = source.Payments
    };
}
