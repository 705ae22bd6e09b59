/*
 * Entity for one reconciliation outcome: a Taldaza line item, an optional invoice line item and a
 * required check list, with method, grouping flags and the difference found.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class ReconciliationResult
{
    public int ResultId { get; set; }

    public int TaldazaLineItemId { get; set; }

    /// <summary>
    /// Nullable, so a result can exist with no invoice line item linked.
    /// </summary>
    public int? InvoiceLineItemId { get; set; }

    public int ReconciliationMethod { get; set; }

    public bool IsBillingGrouped { get; set; }

    public int InvoiceCheckListId { get; set; }

    public bool IsTaldazaGrouped { get; set; }

    public decimal Diff { get; set; }

    public virtual InvoiceCheckList InvoiceCheckList { get; set; } = null!;

    public virtual InvoiceLineItem TaldazaLineItem { get; set; } = null!;
}
