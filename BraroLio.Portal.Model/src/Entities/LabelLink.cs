/*
 * Attaches a Label to a record. Each of the account, invoice, payment and statement keys is
 * nullable, so a link fills in only the target or targets it uses.
 */
namespace BraroLio.Portal.Model.Entities;

public class LabelLink
{
    public int LabelLinkId { get; set; }

    public int LabelId { get; set; }

    public int? AccountId { get; set; }

    public int? InvoiceId { get; set; }

    public int? PaymentId { get; set; }

    public int? StatementId { get; set; }

    public virtual Account? Account { get; set; }

    public virtual Invoice? Invoice { get; set; }

    public virtual Label Label { get; set; } = null!;

    public virtual Payment? Payment { get; set; }

    public virtual Statement? Statement { get; set; }
}
