/*
 * Flattened view of an invoice line: its id, a tariff key string, the period bounds, the amounts
 * excluding GST and for GST, an adjustment reason, the linked newer line id and the line status.
 */
using System;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceLineItemPeriodModel
{
    public int InvoiceLineId { get; set; }
    public string UniqueTariff { get; set; } = string.Empty;
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public decimal LineAmountExGst { get; set; }
    public decimal AmountGst { get; set; }
    /// <summary>
    /// Declared nullable but starts as an empty string, so it is null only when null is assigned
    /// explicitly.
    /// </summary>
    public string? AdjustmentReason { get; set; } = string.Empty;


    public int? NewInvoiceLineId { get; set; }
    public eInvoiceLineItemStatus Status { get; set; }
}
