/*
 * Holds a system invoice line converted for review and checks it against a matching row read from
 * a file. The explicit conversion fills the network-side fields from a line item. ApplyTo then
 * compares the row's identifying and amount fields, adds a message to Errors for each mismatch,
 * and copies the file's billing values and comments onto this object. Errors and Warnings are
 * never cleared here, so repeated ApplyTo calls add to the same lists.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

public class LineItemReviewItemDto:TaldazaReconReviewModel
{
    public int InvoiceLineId { get; set; }

    public int OrgId { get; set; }

    public int InvoiceId { get; set; }

    public int DisputeDetailId { get; set; }

    public string GstIndicator { get; set; }

    public eDisputeDetailStatus? CurrentDisputeStatus { get; set; }

    public List<string> Errors { get; set; } = new List<string>();

    public List<string> Warnings { get; set; } = new List<string>();
    /// <summary>
    /// Maps Distributor to Network, Quantity to NeworkQuantity and AmountExclGst to NetworkAmount;
    /// a null TariffCode becomes empty, so the tariff comparison in ApplyTo has a string on this
    /// side.
    /// </summary>
    public static explicit operator LineItemReviewItemDto(TaldazaInvoiceLineItemItemDto item) => new LineItemReviewItemDto
    {
        InvoiceLineId = item.InvoiceLineId,
        OrgId = item.OrgId,
        InvoiceId = item.InvoiceId,
        DisputeCode = item.DisputeCode,
        DisputeDetailId = item.DisputeDetailId,
        Network = item.Distributor,
        Invoice = item.InvoiceNumber,
        TaldazaLine = item.LineIdentifier,
        Uom = item.Uom,
        Nmi = item.Nmi,
        NeworkQuantity = item.Quantity,
        NetworkRate = item.Rate,
        NetworkAmount = item.AmountExclGst,
        GstIndicator = item.GstIndicator,
        CurrentDisputeStatus = item.DisputeStatus,
        NetworkTarrif= item.TariffCode ?? string.Empty
    };
    public void ApplyTo(TaldazaReconReviewModel baseItem)
    {
        // Returns early only when both the invoice number and the line identifier differ, ignoring
        // case; a match on either one is enough to run the checks.
        if (baseItem.Invoice.ToLower() != this.Invoice.ToLower() && baseItem.TaldazaLine.ToLower() != this.TaldazaLine.ToLower())
            return;

        if (baseItem.Nmi.ToLower() != Nmi.ToLower())
        {
            Errors.Add($"NMI does not match to the line in the system");
        }
        if (baseItem.NetworkTarrif.ToLower() != NetworkTarrif.ToLower())
        {
            Errors.Add($"Network Tariff does not match to the line in the system");
        }
        // Decimal checks allow a difference of up to 0.01: rates 10.005 and 10.00 pass, while
        // 10.02 and 10.00 add an error.
        if (Math.Abs(baseItem.NetworkRate - NetworkRate) > 0.01M)
        {
            Errors.Add($"Network Rate in the file does not match to the rate in the system");
        }
        if (Math.Abs(baseItem.NeworkQuantity - NeworkQuantity) > 0.01M)
        {
            Errors.Add($"Billing Quantity in the file does not match to the quantity in the system");
        }
        if (Math.Abs(baseItem.NetworkAmount - NetworkAmount) > 0.01M)
        {
            Errors.Add($"Network Amount in the file does not match to the amount in the system");
        }
        if (baseItem.Network.ToLower() != Network.ToLower())
        {
            Errors.Add($"Network/participant code [{baseItem.Network}] in the file does not match to the line in the system");
        }
        if (baseItem.Uom.ToLower() != Uom.ToLower())
        {
            Errors.Add($"UOM in the file does not match to the line in the system");
        }

        // The dispute code is compared only when the file marks the row as disputed with "yes" in
        // any case and the line already has a dispute status.
        if (baseItem.DisputeStatus.ToLower()=="yes" &&
            CurrentDisputeStatus.HasValue &&
            baseItem.DisputeCode.ToLower() != DisputeCode.ToLower())
        {
            Errors.Add(
                $"Dispute code in the file [{baseItem.DisputeCode}] does not match to the line in the system");
        }
        // Billing values and comments are copied even when the checks above added errors, so the
        // row still shows the file's figures.
        Category = baseItem.Category;
        Description = baseItem.Description;
        BillingQty = baseItem.BillingQty;
        BillingRate = baseItem.BillingRate;
        BillingAmount = baseItem.BillingAmount;
        // Differences are file billing minus system network: BillingQty 120 and NeworkQuantity 100
        // give 20.
        QtyDifference = baseItem.BillingQty - NeworkQuantity;
        TotalDifferece = baseItem.BillingAmount - NetworkAmount;
        SettlementComment = baseItem.SettlementComment;
        CAndIcomments = baseItem.CAndIcomments;

        // The file's dispute code is adopted, upper-cased, only when the file marks the row "yes"
        // and the line has no code and no current dispute status; "abc" becomes "ABC".
        if (string.IsNullOrEmpty(DisputeCode) && baseItem.DisputeStatus.ToLower() == "yes")
        {
            if (!CurrentDisputeStatus.HasValue)
            {
                DisputeCode = baseItem.DisputeCode.ToUpper();
            }
        }
        DisputeStatus = baseItem.DisputeStatus;
    }
}

/// <summary>
/// One reconciliation review row with network-side figures, billing-side figures and their
/// differences; string properties start empty rather than null.
/// </summary>
public class TaldazaReconReviewModel
{
    public decimal NeworkQuantity { get; set; }

    public decimal NetworkRate { get; set; }

    public decimal NetworkAmount { get; set; }

    public decimal BillingQty { get; set; }

    public decimal BillingRate { get; set; }

    public decimal BillingAmount { get; set; }

    public decimal QtyDifference { get; set; }

    public decimal TotalDifferece { get; set; }
     
    public string Invoice { get; set; } = string.Empty;

    public string TaldazaLine { get; set; } = string.Empty;

    public string Network { get; set; } = string.Empty;

    public string Nmi { get; set; } = string.Empty;

    public string Category { get; set; } = string.Empty;

    public string NetworkTarrif { get; set; } = string.Empty;

    public string NetworkBillingStart { get; set; } = string.Empty;

    public string NetworkBillingEnd { get; set; } = string.Empty;

    public string Uom { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public string SettlementComment { get; set; } = string.Empty;

    public string CAndIcomments { get; set; } = string.Empty;

    public string DisputeCode { get; set; } = string.Empty;

    public string DisputeStatus { get; set; } = string.Empty;


}
