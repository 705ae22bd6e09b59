/*
 * A typed bank transaction row for an account. It holds an amount, a NewBalance value, an
 * effective date, a UTC timestamp, created and updated times, external identifiers and optional
 * links to a payment or an invoice.
 */
namespace BraroLio.Portal.Model.Entities;

public class BankTransaction
{
    public BankTransactionTypes BankTransactionTypeId { get; set; }
    public int BankTransactionId { get; set; }
    public int? ExternalTransactionId { get; set; }
    public Guid? ExternalRef { get; set; }

    public int AccountId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public int? PaymentId { get; set; }
    public int? InvoiceId { get; set; }

    public decimal Amt { get; set; }
    public decimal NewBalance { get; set; }
    public DateTime TimestampUtc { get; set; }
    public DateTime CreatedTimestamp { get; set; }
    public DateTime UpdatedTimestamp { get; set; }

    public virtual Account? Account { get; set; }
    public virtual Invoice? Invoice { get; set; }
    public virtual Payment? Payment { get; set; }
}
