/*
 * Header for an incoming invoice file. It links the stored file, the distributor and an optional
 * acknowledgement, and records record counts by type along with file-level totals excluding GST,
 * for GST payable and for the total payable. Invoice summaries belong to the file through
 * InvoiceFileId.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceFile
{
    public int InvoiceFileId { get; set; }
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public string? FileName { get; set; }
    public int FileId { get; set; }
    public int DistributorId { get; set; }
    /// <summary>
    /// Not nullable, unlike the receipt and processing times below.
    /// </summary>
    public DateTime InvoiceFileTimestamp { get; set; }
    public int StatusId { get; set; }
    public string? Direction { get; set; }
    public int InvoiceDetailRecordCount { get; set; }
    public int InvoiceRecordCount { get; set; }
    public int ServiceChargeRecordCount { get; set; }
    public int TaldazaRecordCount { get; set; }
    public decimal TotalAmountExclGst { get; set; }
    public decimal TotalGstPayable { get; set; }
    public decimal TotalPayble { get; set; }
    public DateTime? ReceivedAtUtc { get; set; }
    public DateTime? ProcessedAtUtc { get; set; }
    /// <summary>
    /// A plain int here, whereas Acknowledgement types its file source as eTaldazaFileUploadSource.
    /// </summary>
    public int FileSourceId { get; set; }
    /// <summary>
    /// Foreign key for the optional Ack navigation; it is named AckId here, while the other file
    /// records use AcknowledgementId.
    /// </summary>
    public int? AckId { get; set; }
    public int OrgId { get; set; }

    public virtual Acknowledgement? Ack { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;

    public virtual TaldazaFile File { get; set; } = null!;

    public virtual ICollection<InvoiceSummary> InvoiceSummaries { get; set; } = new List<InvoiceSummary>();
}
