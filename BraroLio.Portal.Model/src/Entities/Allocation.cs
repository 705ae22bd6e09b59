/*
 * Records an amount allocated against an account, with optional links to an invoice, a payment and
 * separate counter invoice or payment references. It carries an external id, an external Guid and
 * an external creation time next to the local CreatedTimestamp.
 */
namespace BraroLio.Portal.Model.Entities;

public class Allocation
{
    public int AllocationId { get; set; }
    public int? ExternalAllocationId { get; set; }
    public Guid? ExternalRef { get; set; }

    public int AccountId { get; set; }
    public int? InvoiceId { get; set; }
    public int? PaymentId { get; set; }
    public int? CounterPaymentIdRef { get; set; }
    public int? CounterInvoiceIdRef { get; set; }

    public decimal Amt { get; set; }
    public DateTime ExternalCreatedUtc { get; set; }
    public DateTime CreatedTimestamp { get; set; }

    public string? Description { get; set; }

    public virtual Account? Account { get; set; }
    /// <summary>
    /// These counter navigations pair with CounterInvoiceIdRef and CounterPaymentIdRef, apart from
    /// the plain Invoice and Payment links below.
    /// </summary>
    public virtual Invoice? CounterInvoiceIdRefNavigation { get; set; }
    public virtual Payment? CounterPaymentIdRefNavigation { get; set; }

    public virtual Invoice? Invoice { get; set; }
    public virtual Payment? Payment { get; set; }
}
