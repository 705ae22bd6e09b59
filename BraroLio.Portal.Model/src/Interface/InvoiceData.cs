/*
 * Defines two invoice shapes. InvoiceDataDto carries one invoice with its notes, payments, files,
 * labels and line items. InvoiceItemDto carries the same header fields flat, plus a
 * FinancialStatuses status, with no nested collections. InvoicePaymentDto is the payment row
 * nested in the detail shape.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public  class InvoiceDataDto
    {
        public int AccountId { get; set; }
        public string SiteCode { get; set; }
        public string AccountNumber { get; set; } = string.Empty;

        public DateTime PeriodFromDate { get; set; }

        public DateTime PeriodToDate { get; set; }

        public string InvoiceNumber { get; set; } = string.Empty;

        public DateTime IssueDate { get; set; }

        public decimal Total { get; set; }

        public decimal Outstanding { get; set; }

        public DateTime DueDate { get; set; }

        public decimal OverDue { get; set; }
        public NoteTransactionDto Notes { get; set; }
        /// <summary>
        /// The four lists start empty rather than null, so callers can add or enumerate without
        /// null checks. SiteCode and Notes have no initializer and start null.
        /// </summary>
        public List<InvoicePaymentDto> Payments { get; set; } = new();
        public List<PortalFileLinkItemDto> Files { get; set; } = new();
        public List<LabelItemDto> Labels { get; set; } = new();
        public List<InvoiceLineItemDto> LineItems { get; set; } = new();
    }

    public class InvoicePaymentDto
    {
        public int PaymentId { get; set; }
        public string PaymentNumber { get; set; } = string.Empty;
        public DateTime PaymentDate { get; set; }

        public decimal Amount { get; set; }
    }

    public class InvoiceItemDto
    {
        public int AccountId { get; set; }
        public string SiteCode { get; set; }

        public string AccountNumber { get; set; } = string.Empty;

        public DateTime PeriodFromDate { get; set; }

        public DateTime PeriodToDate { get; set; }

        public string InvoiceNumber { get; set; } = string.Empty;

        public DateTime IssueDate { get; set; }

        public decimal Total { get; set; }

        public decimal Outstanding { get; set; }

        public DateTime DueDate { get; set; }
        
        public decimal OverDue { get; set; }

        public FinancialStatuses Status { get; set; }
    }

}
