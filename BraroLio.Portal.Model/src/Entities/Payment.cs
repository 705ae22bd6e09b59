/*
 * Represents a payment recorded against an account and an org, with its amount, the allocated part
 * and links to allocations, bank transactions, files, labels and notes. IsVoided, IsPaid and
 * UnAllocatedPaymentAmount have private setters, so code outside the class can read them but not
 * assign them. A payment can point to another payment through TransferPaymentId, and
 * InverseTransferPayment lists the payments that point back to it.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

public partial class Payment
{
    public PaymentTypes PaymentTypeId
    {
        get; set;
    }

    public FinancialStatuses PaymentStatus
    {
        get; set;
    }

    public int PaymentId { get; set; }

    public int? ExternalPaymentId { get; set; }
    public Guid? ExternalRef { get; set; } // To support multiple sources for the external Id.

    public int AccountId { get; set; }

    public string? PaymentName { get; set; }

    public int OrgId { get; set; }

    public DateTime TransactionDateUtc { get; set; }

    /// <summary>
    /// Not nullable, so a payment that was never voided still holds a value here, default(DateTime)
    /// unless one is set.
    /// </summary>
    public DateTime VoidedTransactionDateUtc { get; set; }

    public bool IsVoided { get; private set; }
    public bool IsPaid { get; private set; }

    public DateTime EffectiveDate { get; set; }

    public string? PaymentSource { get; set; }

    public string? PaymentRef { get; set; }

    public string? PaymentDescription { get; set; }

    public decimal Amount { get; set; }

    public decimal AllocatedAmount { get; set; }

    /// <summary>
    /// Stored as its own value and not computed from Amount and AllocatedAmount in this class.
    /// </summary>
    public decimal UnAllocatedPaymentAmount { get; private set; }

    public int? RecordedOnInvoiceId { get; set; }

    public int? VoidedOnInvoiceId { get; set; }

    public int? TransferPaymentId { get; set; }

    public DateTime CreatedTimestamp { get; set; }

    public DateTime UpdatedTimestamp { get; set; }

    /// <summary>
    /// Additional details associated with the given type of payment
    /// </summary>
    public string? AdditionalDataJson { get; set; }

    public virtual Account Account { get; set; } = null!;

    /// <summary>
    /// Allocation refers to Payment through two separate references, so each reference gets its own
    /// inverse collection here and in AllocationPayments.
    /// </summary>
    public virtual ICollection<Allocation> AllocationCounterPaymentIdRefNavigations { get; set; } = new List<Allocation>();

    public virtual ICollection<Allocation> AllocationPayments { get; set; } = new List<Allocation>();

    public virtual ICollection<BankTransaction> BankTransactions { get; set; } = new List<BankTransaction>();

    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();

    public virtual ICollection<Payment> InverseTransferPayment { get; set; } = new List<Payment>();

    public virtual ICollection<LabelLink> LabelLinks { get; set; } = new List<LabelLink>();

    public virtual ICollection<NoteLink> NoteLinks { get; set; } = new List<NoteLink>();

    public virtual Org Org { get; set; } = null!;

    public virtual Invoice? RecordedOnInvoice { get; set; }

    public virtual Payment? TransferPayment { get; set; }

    public virtual Invoice? VoidedOnInvoice { get; set; }
}
