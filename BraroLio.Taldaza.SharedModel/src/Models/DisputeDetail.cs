/*
 * A disputed amount raised against exactly one invoice line, optionally grouped under a dispute
 * notification file. It holds the amount excluding GST, the GST and the amount including GST,
 * together with a status enum and creation and modification times.
 */
using System;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeDetail
{
    public int DisputeDetailId { get; set; }
    /// <summary>
    /// Nullable, so a dispute can exist before it is attached to a notification file; the
    /// DisputeNotificationFile navigation is then null.
    /// </summary>
    public int? DisputeNotificationFileId { get; set; }
    public int InvoiceLineId { get; set; }
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public eTaldazaRecordType RecordTypeId { get; set; }
    public string ReasonCode { get; set; } = null!;
    public decimal AmountExclGst { get; set; }
    public decimal GstAmount { get; set; }
    public decimal AmountIncGst { get; set; }
    public string GstIndicator { get; set; } = null!;
    public eDisputeDetailStatus StatusCode { get; set; }
    public string? ReasonComment { get; set; }
    /// <summary>
    /// CreateDate is a date without a time, separate from the nullable UTC timestamps below.
    /// </summary>
    public DateOnly CreateDate { get; set; }
    public int OrgId { get; set; }
    public DateTime? ModifiedOnUtc { get; set; }
    public DateTime? CreatedOnUtc { get; set; }
    public string? Notes { get; set; }
    public string? Note { get; set; }

    public virtual DisputeNotificationFile? DisputeNotificationFile { get; set; }
    public virtual InvoiceLineItem InvoiceLine { get; set; } = null!;
}
