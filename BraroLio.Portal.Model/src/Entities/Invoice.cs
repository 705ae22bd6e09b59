/*
 * Invoice data for the Invoices table: billing period, issue and due dates, balances, tax and
 * discount totals, void and payment state, and collections of allocations, payments, line items,
 * labels, notes, files and statement items. The only logic is Overdue, which reports the
 * unallocated amount for an invoice that is not voided and is past its due cutoff. Outstanding
 * reports the same unallocated amount without those checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities;

public class Invoice
{
    public const string TableName = "Invoices";

    public InvoiceTypes InvoiceTypeId { get; set; }

    public FinancialStatuses InvoiceStatus { get; set; }

    public int InvoiceId { get; set; }

    public int? ExternalInvoiceId { get; set; }

    public Guid? ExternalRef { get; set; }

    public int AccountId { get; set; }

    public string InvoiceNumber { get; set; } = null!;

    public int OrgId { get; set; }

    /// <summary>
    /// IsVoided, IsPaid, PeriodDays, OpeningBalance, Total, ClosingBalance and UnAllocatedAmount
    /// have private setters, so other code can read these values but cannot assign them.
    /// </summary>
    public bool IsVoided { get;  private set; }

    public bool IsPaid { get; private set; }

    public DateTime PeriodFromDate { get; set; }

    public DateTime PeriodToDate { get; set; }

    public int PeriodDays { get; private set; }

    public DateTime IssueDate { get; set; }

    public DateTime DueDate { get; set; }

    public decimal PreviousBalance { get; set; }

    public decimal ReceivedAmount { get; set; }

    public decimal OpeningBalance { get;  private set; }

    public decimal SubTotal { get; set; }

    public decimal TotalTax { get; set; }

    public decimal TotalDiscount { get; set; }

    public decimal Total { get; private set; }

    public decimal ClosingBalance { get; private set; }

    public decimal AllocatedAmount { get; set; }

    public DateTime? VoidedUtc { get; set; }

    public string? VoidedInvoiceNumber { get; set; }

    public string? VoidedReason { get; set; }

    /// <summary>
    /// PreviousInvoiceId and PreviousInvoice point at another Invoice; InversePreviousInvoice below
    /// is a collection of that same type.
    /// </summary>
    public int? PreviousInvoiceId { get; set; }

    public decimal UnAllocatedAmount { get; private set; }

    public string? BillingAddressee { get; set; }

    public string? BillingAddress { get; set; }

    public string? CustomerPoNumber { get; set; }

    public string? SiteRef { get; set; }

    public string? CustomerSiteRef { get; set; }

    public string? SiteAddress { get; set; }

    public DateTime? Nsrd { get; set; }

    public DateTime CreatedTimestamp { get; set; }

    public DateTime UpdatedTimestamp { get; set; }


    public string? AdditionalDataJson { get; set; }

    /// <summary>
    /// Allocation refers to Invoice in two ways, so there are two Allocation collections; line
    /// items and payments below follow the same pattern.
    /// </summary>
    public virtual ICollection<Allocation> AllocationCounterInvoiceIdRefNavigations { get; set; } = new List<Allocation>();

    public virtual ICollection<Allocation> AllocationInvoices { get; set; } = new List<Allocation>();

    public virtual Account Account { get; set; } = null!;

    public virtual ICollection<BankTransaction> BankTransactions { get; set; } = new List<BankTransaction>();

    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();

    public virtual ICollection<Invoice> InversePreviousInvoice { get; set; } = new List<Invoice>();

    public virtual ICollection<InvoiceHistoryItem> InvoiceHistoryItems { get; set; } = new List<InvoiceHistoryItem>();

    public virtual ICollection<InvoiceLineItem> InvoiceLineItemAdjustedInvoices { get; set; } = new List<InvoiceLineItem>();

    public virtual ICollection<InvoiceLineItem> InvoiceLineItemInvoices { get; set; } = new List<InvoiceLineItem>();

    public virtual ICollection<LabelLink> LabelLinks { get; set; } = new List<LabelLink>();

    public virtual ICollection<NoteLink> NoteLinks { get; set; } = new List<NoteLink>();

    public virtual Org Org { get; set; } = null!;

    public virtual ICollection<Payment> PaymentRecordedOnInvoices { get; set; } = new List<Payment>();

    public virtual ICollection<Payment> PaymentVoidedOnInvoices { get; set; } = new List<Payment>();

    public virtual Invoice? PreviousInvoice { get; set; }

    public virtual ICollection<StatementItem> StatementItems { get; set; } = new List<StatementItem>();

    /// <summary>
    /// Overdue is not stored; it is worked out again on each read.
    /// </summary>
    [NotMapped]
    public decimal Overdue
    {
        get
        {
            if (IsVoided)
                return decimal.Zero;

            // The cutoff is the UTC date twelve hours ahead. At 11:00 UTC, an invoice due today is
            // not yet overdue; from 12:00 UTC the cutoff becomes tomorrow, so the same invoice
            // counts as overdue.
            if (DueDate >= DateTime.UtcNow.AddHours(12).Date)
                return decimal.Zero;

            // A zero or negative unallocated amount gives no overdue.
            if (UnAllocatedAmount <= decimal.Zero) 
                return decimal.Zero;

            return UnAllocatedAmount;

        }
    }

    /// <summary>
    /// Skips Overdue's void, due-date and sign checks, so this value can be negative and can be
    /// nonzero on a voided invoice.
    /// </summary>
    public decimal Outstanding => UnAllocatedAmount;
}
