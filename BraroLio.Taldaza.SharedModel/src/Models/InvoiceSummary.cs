/*
 * One invoice within an invoice file, identified by NMI, checksum and invoice number. It holds the
 * invoice-level amounts, the outcome of the dispute check, and remittance and dispute totals, each
 * split into excluding GST, GST and including GST. It owns its checklist entries, line items and
 * remittance details, and each collection starts empty.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceSummary
{
    public int InvoiceSummaryId { get; set; }
    public int InvoiceFileId { get; set; }
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public string? Nmi { get; set; }
    public string? Checksum { get; set; }
    public string? InvoiceNumber { get; set; }
    public DateOnly? InvoiceDate { get; set; }
    public DateOnly? DueDate { get; set; }
    public string? DistributorAbn { get; set; }
    public string? InvoiceType { get; set; }
    /// <summary>
    /// A plain nullable int, while InvoiceSummaryStatusId below is a nullable enum; the two are
    /// separate status fields.
    /// </summary>
    public int? InvoiceTaldazaStatusId { get; set; }
    public string? GstIndicator { get; set; }
    public decimal AmountExclGst { get; set; }
    public decimal GstPayable { get; set; }
    public decimal AmountInclGst { get; set; }
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public eTaldazaInvoiceStatus? InvoiceSummaryStatusId { get; set; }
    public string? ChargeStatus { get; set; }
    public string? UniqueInvoiceNumber { get; set; }
    public int OrgId { get; set; }

    /// <summary>
    /// Null until a completion time is recorded, independent of the DisputeCheckStatus enum below.
    /// </summary>
    public DateTime? DisputeCheckCompletedAtUtc { get; set; }

    public eDisputeCheckStatus DisputeCheckStatus { get; set; }

    public string? Note { get; set; }
    public bool IsDispute { get; set; }

    public bool IsMdpInvoice { get; set; }

    /// <summary>
    /// These totals read as zero when unset, and nothing in this type keeps the inclusive amount
    /// equal to the exclusive amount plus GST, so whatever code sets them must keep the three
    /// consistent.
    /// </summary>
    public decimal RemittanceAmountExclGst { get; set; }
    public decimal RemittanceAmountGst { get; set; }
    public decimal RemittanceAmountInclGst { get; set; }

    public decimal DisputeAmountExclGst { get; set; }
    public decimal DisputeAmountGst { get; set; }
    public decimal DisputeAmountInclGst { get; set; }

    public bool IsCredit { get; set; }

    /// <summary>
    /// Links to another summary by id only, with no navigation, like NewInvoiceLineId on line
    /// items.
    /// </summary>
    public int? NewInvoiceSummaryId { get; set; }

    public virtual InvoiceFile InvoiceFile { get; set; } = null!;
    public virtual ICollection<InvoiceCheckList> InvoiceCheckLists { get; set; } = new List<InvoiceCheckList>();

    public virtual ICollection<InvoiceLineItem> InvoiceLineItems { get; set; } = new List<InvoiceLineItem>();

    public virtual ICollection<RemittanceDetail> RemittanceDetails { get; set; } = new List<RemittanceDetail>();
}
