/*
 * One advice record that moves a dispute to a new status. It identifies the dispute by NMI, NMI
 * checksum and invoice number, and links it to a dispute detail and to the notification file it
 * came in.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeUpdateAdvice
{
    public int DisputeUpdateId { get; set; }
    public string Nmi { get; set; } = null!;
    public string NmiChecksum { get; set; } = null!;
    public string InvoiceNumber { get; set; } = null!;
    public int DisputeNotificationFileId { get; set; }
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public int RecordTypeId { get; set; }
    /// <summary>
    /// A plain id with no navigation, unlike DisputeNotificationFileId, which has one below.
    /// </summary>
    public int DisputeDetailId { get; set; }
    public eDisputeStatus NewStatusCode { get; set; }
    public string? Comments { get; set; }
    public int OrgId { get; set; }

    public virtual DisputeNotificationFile DisputeNotificationFile { get; set; } = null!;
}
