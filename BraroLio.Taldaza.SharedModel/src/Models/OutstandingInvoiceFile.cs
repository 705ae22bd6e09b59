/*
 * Header for a received outstanding invoice file, linking the stored file, the jurisdiction, a
 * required distributor and an optional acknowledgement. The period bounds are dates without a time
 * part, and the receipt and processing timestamps stay null until they are set.
 */
using System;

namespace BraroLio.Taldaza.SharedModel.Models;

public class OutstandingInvoiceFile
{
    public int OutstandingInvoiceFileId { get; set; }
    public int JurisdictionId { get; set; }
    public int FileId { get; set; }
    public int DistributorId { get; set; }
    public int TransactionStatusId { get; set; }
    public string? Direction { get; set; }
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public DateTime? ReceivedAtUtc { get; set; }
    public DateTime? ProcessedAtUtc { get; set; }
    /// <summary>
    /// Nullable foreign key for the optional Acknowledgement navigation below.
    /// </summary>
    public int? AcknowledgementId { get; set; }
    public int OrgId { get; set; }

    public virtual Acknowledgement? Acknowledgement { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;
}
