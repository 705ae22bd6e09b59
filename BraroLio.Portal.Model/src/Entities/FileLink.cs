/*
 * Links a stored PortalFile, tagged with a FileLinkType, to an account, invoice, payment,
 * statement, note or account document. Each target is an optional id paired with its navigation,
 * and FileId is the only required link.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class FileLink
{
    public int FileLinkId { get; set; }
    public int FileId { get; set; }
    public FileLinkType FileType { get; set; }
    public int? AccountId { get; set; }
    public int? InvoiceId { get; set; }
    public int? PaymentId { get; set; }
    public int? StatementId { get; set; }
    public int? NoteId { get; set; }

    public virtual Account? Account { get; set; }
    public virtual PortalFile? File { get; set; }
    public virtual Invoice? Invoice { get; set; }
    public virtual Note? Note { get; set; }
    public virtual Payment? Payment { get; set; }
    public virtual Statement? Statement { get; set; }

    public int? DocumentId { get; set; }
    public virtual AccountDocument? Document { get; set; }
}
