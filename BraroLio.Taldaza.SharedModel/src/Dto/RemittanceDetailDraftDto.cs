using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

/// <summary>
/// Draft of one invoice's payment, built from an InvoiceSummary; the allocated amounts are computed
/// from the stored amounts and the two exclusion flags.
/// </summary>
public class RemittanceDetailDraftDto
{
    /// <summary>
    /// Gets or sets the ID of the invoice summary to remit.
    /// </summary>
    public int InvoiceSummaryId { get; set; }

    /// <summary>
    /// Gets or sets whether to exclude the dispute amount.
    /// </summary>
    public bool ExcludeDispute { get; set; }

    /// <summary>
    /// Gets or sets whether to exclude the credit amount.
    /// </summary>
    public bool ExcludeCredit { get; set; }

    /// <summary>
    /// Gets or sets the invoice number.
    /// </summary>
    public string? InvoiceNumber { get; set; }

    /// <summary>
    /// Gets or sets the NMI (National Meter Identifier).
    /// </summary>
    public string? Nmi { get; set; }

    /// <summary>
    /// Gets or sets the ID of the new invoice summary.
    /// </summary>
    public int? NewInvoiceId { get; set; }

    /// <summary>
    /// Gets or sets the due date for the invoice.
    /// </summary>
    public DateOnly? DueDate { get; set; }

    /// <summary>
    /// Gets the amount allocated, excluding GST.
    /// </summary>
    public decimal AmountAllocatedExclGst => GetAmount(AmountExclGst, AmountRemittedExclGst, AmountDisputeExclGst);

    /// <summary>
    /// Gets the amount allocated, including GST.
    /// </summary>
    public decimal AmountAllocatedIclGst => GetAmount(AmountIclGst, AmountRemittedIclGst, AmountDisputeIclGst);

    /// <summary>
    /// Gets the GST amount allocated.
    /// </summary>
    public decimal AmountAllocatedGst => GetAmount(AmountGst, AmountRemittedGst, AmountDisputeGst);

    /// <summary>
    /// Gets or sets a value indicating whether the invoice is a credit.
    /// </summary>
    public bool IsCredit { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the invoice is in dispute.
    /// </summary>
    public bool IsDispute { get; set; }

    /// <summary>
    /// Gets or sets the amount excluding GST.
    /// </summary>
    public decimal AmountExclGst { get; set; }

    /// <summary>
    /// Gets or sets the GST amount.
    /// </summary>
    public decimal AmountGst { get; set; }

    /// <summary>
    /// Gets or sets the amount including GST.
    /// </summary>
    public decimal AmountIclGst { get; set; }

    /// <summary>
    /// Gets or sets the amount remitted, excluding GST.
    /// </summary>
    public decimal AmountRemittedExclGst { get; set; }

    /// <summary>
    /// Gets or sets the GST amount remitted.
    /// </summary>
    public decimal AmountRemittedGst { get; set; }

    /// <summary>
    /// Gets or sets the amount remitted, including GST.
    /// </summary>
    public decimal AmountRemittedIclGst { get; set; }

    /// <summary>
    /// Gets or sets the amount in dispute, excluding GST.
    /// </summary>
    public decimal AmountDisputeExclGst { get; set; }

    /// <summary>
    /// Gets or sets the GST amount in dispute.
    /// </summary>
    public decimal AmountDisputeGst { get; set; }

    /// <summary>
    /// Gets or sets the amount in dispute, including GST.
    /// </summary>
    public decimal AmountDisputeIclGst { get; set; }

    /// <summary>
    /// Remitted totals skip cancelled remittance details, and dispute totals skip rejected and
    /// cancelled dispute details. Both fall to zero when the collection is null, and dispute totals
    /// are also zero unless the invoice is flagged as disputed.
    /// </summary>
    public static explicit operator RemittanceDetailDraftDto(InvoiceSummary v)
    {
        return new RemittanceDetailDraftDto
        {
            InvoiceSummaryId = v.InvoiceSummaryId,
            InvoiceNumber = v.InvoiceNumber,
            Nmi = v.Nmi,
            NewInvoiceId = v.NewInvoiceSummaryId,
            DueDate = v.DueDate,
            IsCredit = v.IsCredit,
            IsDispute = v.IsDispute,
            AmountExclGst = v.AmountExclGst,
            AmountGst = v.GstPayable,
            AmountIclGst = v.AmountInclGst,
            AmountRemittedExclGst = v.RemittanceDetails != null? v.RemittanceDetails.Where(x => x.RemittanceDetailStatusId!= eRemittanceStatus.Cancelled).Sum(x => x.AmountPaidExclGst):0,
            AmountRemittedGst = v.RemittanceDetails != null? v.RemittanceDetails.Where(x => x.RemittanceDetailStatusId!= eRemittanceStatus.Cancelled).Sum(x => x.AmountPaidGst):0,
            AmountRemittedIclGst = v.RemittanceDetails != null? v.RemittanceDetails.Where(x => x.RemittanceDetailStatusId!= eRemittanceStatus.Cancelled).Sum(x => x.AmountPaidIclGst):0,
            AmountDisputeExclGst = v.IsDispute && v.InvoiceLineItems != null ? v.InvoiceLineItems.Where(x => x.DisputeDetails != null)
                .SelectMany(x => x.DisputeDetails!)
                .Where(x => x.StatusCode != eDisputeDetailStatus.REJECTED && x.StatusCode != eDisputeDetailStatus.CANCELLED)
                .Sum(x => x.AmountExclGst):0,
            AmountDisputeGst = v.IsDispute && v.InvoiceLineItems != null ? v.InvoiceLineItems.Where(x => x.DisputeDetails != null)
                .SelectMany(x => x.DisputeDetails!)
                .Where(x => x.StatusCode != eDisputeDetailStatus.REJECTED && x.StatusCode != eDisputeDetailStatus.CANCELLED)
                .Sum(x => x.GstAmount):0,
            AmountDisputeIclGst = v.IsDispute && v.InvoiceLineItems != null ? v.InvoiceLineItems.Where(x => x.DisputeDetails != null)
            .SelectMany(x => x.DisputeDetails!)
            .Where(x => x.StatusCode != eDisputeDetailStatus.REJECTED && x.StatusCode != eDisputeDetailStatus.CANCELLED)
            .Sum(x => x.AmountIncGst):0
        };
    }

    /// <summary>
    /// Works out the amount still to allocate for one of the three columns (ex GST, GST, inc GST).
    /// With ExcludeDispute off it is amount minus remitted, e.g. 100 - 30 = 70, and can go
    /// negative.
    /// </summary>
    public decimal GetAmount(decimal amount, decimal remitted, decimal dispute)
    {
        // An excluded credit invoice allocates nothing, whatever the other amounts are.
        if (ExcludeCredit && IsCredit)
        {
            return decimal.Zero;
        }

        if (ExcludeDispute)
        {
            // Nothing is allocated when the dispute is larger in magnitude than the invoice
            // amount, or when the amount is zero.
            if (Math.Abs(amount) < Math.Abs(dispute) || amount == decimal.Zero)
            {
                return decimal.Zero;
            }

            // Magnitudes are compared so that negative credit amounts are handled too. For
            // example, amount 100, dispute 40 and remitted 20 gives 40, while remitted 60 or more
            // gives zero.
            return Math.Abs(amount - dispute) - Math.Abs(remitted) > decimal.Zero ? amount - dispute - remitted : decimal.Zero;
        }

        return amount - remitted;
    }
}
