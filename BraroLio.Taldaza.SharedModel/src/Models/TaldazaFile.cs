/*
 * Metadata for a stored file. Its name, container and location are required, and it carries an
 * optional error flag and reason, timestamps and an organisation. Dispute notification, invoice
 * and remittance file records refer to it through FileId, and each collection starts empty.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Models;

public class TaldazaFile
{
    public int FileId { get; set; }
    public string FileName { get; set; } = null!;
    public string Container { get; set; } = null!;
    /// <summary>
    /// Nullable, so it has three states: error, not an error, or not set.
    /// </summary>
    public bool? IsError { get; set; }
    public string? Reason { get; set; }
    public string FileLocation { get; set; } = null!;
    public DateTime? CreatedOnUtc { get; set; }
    public DateTime? ModifiedOnUtc { get; set; }
    public int OrgId { get; set; }

    public virtual ICollection<DisputeNotificationFile> DisputeNotificationFiles { get; set; } = new List<DisputeNotificationFile>();
    public virtual ICollection<InvoiceFile> InvoiceFiles { get; set; } = new List<InvoiceFile>();
    public virtual ICollection<RemittanceFile> RemittanceFiles { get; set; } = new List<RemittanceFile>();
}
