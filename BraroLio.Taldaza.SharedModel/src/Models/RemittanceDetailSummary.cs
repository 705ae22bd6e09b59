/*
 * Entity heading a group of remittance details for one distributor and payment date. It holds
 * excl-GST, GST and incl-GST totals, a detail count, creator and modifier audit fields, a status,
 * optional file links, and dispute and credit exclusion flags.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class RemittanceDetailSummary
{
    public int RemittanceSummaryId { get; set; }

    public DateOnly PaymentDate { get; set; }

    public int DistributorId { get; set; }

    public string? PaymentReference { get; set; }

    public decimal TotalAmountPaidExclGst { get; set; }

    public decimal TotalAmountPaidGst { get; set; }

    public decimal TotalAmountPaidIclGst { get; set; }

    /// <summary>
    /// The count and totals are stored values and are not recomputed from RemittanceDetails here,
    /// so whatever code changes the collection must keep them in step.
    /// </summary>
    public int RemittanceDetailCount { get; set; }

    public string CreatedBy { get; set; } = null!;

    public DateTime CreatedOnUtc { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public int OrgId { get; set; }

    public string Note { get; set; } = null!;

    public eRemittanceSummaryStatus Status { get; set; }

    public bool IsComitted { get; set; }

    public string? ModifiedBy { get; set; }

    /// <summary>
    /// Both file links are optional, so a summary can exist without a Taldaza or remittance file.
    /// </summary>
    public int? TaldazaFileId { get; set; }

    public int? RemittanceFileId { get; set; }

    public bool IsDisputeExcluded { get; set; }

    public bool IsCreditExcluded { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;

    /// <summary>
    /// Starts as an empty list, so details can be added without a null check.
    /// </summary>
    public virtual ICollection<RemittanceDetail> RemittanceDetails { get; set; } = new List<RemittanceDetail>();
}
