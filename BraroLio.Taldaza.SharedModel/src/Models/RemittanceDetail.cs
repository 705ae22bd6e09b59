/*
 * Entity for one remittance payment line. It ties a distributor and an invoice, and optionally one
 * invoice line, to a required RemittanceDetailSummary and an optional RemittanceFile, with
 * separate amounts and typed jurisdiction and status.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class RemittanceDetail
{
    public int RemittanceDetailId { get; set; }

    public int? RemittanceFileId { get; set; }

    public int InvoiceId { get; set; }

    public eTaldazaJurisdictionCode JurisdictionId { get; set; }

    public DateOnly? PaymentDate { get; set; }

    public string? PaymentReference { get; set; } = null!;

    /// <summary>
    /// The excl-GST, GST and incl-GST amounts are stored independently; nothing here derives one
    /// from the others.
    /// </summary>
    public decimal AmountPaidExclGst { get; set; }

    public decimal AmountPaidGst { get; set; }

    public decimal AmountPaidIclGst { get; set; }

    public eRemittanceStatus RemittanceDetailStatusId { get; set; }

    public int DistributorId { get; set; }

    public DateTime CreatedOnUtc { get; set; }

    /// <summary>
    /// Only the creation time carries a Utc suffix; ModifiedOn stays null until something sets it.
    /// </summary>
    public DateTime? ModifiedOn { get; set; }

    public int OrgId { get; set; }

    public bool IsCommitted { get; set; }

    /// <summary>
    /// RemittanceSummaryId is required, while RemittanceFileId and InvoiceLineId are optional,
    /// matching the nullability of their navigations.
    /// </summary>
    public int RemittanceSummaryId { get; set; }

    public int? InvoiceLineId { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;

    public virtual InvoiceSummary Invoice { get; set; } = null!;

    public virtual InvoiceLineItem? InvoiceLine { get; set; }

    public virtual RemittanceFile? RemittanceFile { get; set; }

    public virtual RemittanceDetailSummary RemittanceSummary { get; set; } = null!;
}
