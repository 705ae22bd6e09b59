/*
 * Attaches a Note to a record. The account, invoice, payment and statement keys are each nullable,
 * so a link sets only the target or targets it uses.
 */
namespace BraroLio.Portal.Model.Entities;

public class NoteLink
{
    public int NoteLinkId { get; set; }

    public int NoteId { get; set; }

    public int? AccountId { get; set; }

    public int? InvoiceId { get; set; }

    public int? PaymentId { get; set; }

    public int? StatementId { get; set; }

    public virtual Account? Account { get; set; }

    public virtual Invoice? Invoice { get; set; }

    public virtual Note Note { get; set; } = null!;

    public virtual Payment? Payment { get; set; }

    public virtual Statement? Statement { get; set; }
}
