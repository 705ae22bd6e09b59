/*
 * Previous and new figures for a single adjusted line item: quantity, rate, tax and total, each
 * with its difference. Each row belongs to one InvoiceLineItem through InvoiceLineItemId, and the
 * change type is held as an enum.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class InvoiceLineAdjustmentBreakDown
{
    public InvoiceLineAdjustmentChangeTypes InvoiceLineAdjustmentChangeTypeId { get; set; }

    public int InvoiceLineAdjustmentBreakDownId { get; set; }

    public int InvoiceLineItemId { get; set; }

    public string? ProductOrTariffCode { get; set; }

    public string ItemCode { get; set; } = null!;

    public DateTime FromDate { get; set; }

    public DateTime ToDate { get; set; }

    public string BillText { get; set; } = null!;

    public decimal PrevQty { get; set; }

    public decimal NewQty { get; set; }

    /// <summary>
    /// DiffQty, DiffRate, DiffTax, DiffTotal and the three WithTax values have private setters and
    /// nothing in this class assigns them. They hold whatever the loader sets, not values that
    /// callers supply.
    /// </summary>
    public decimal DiffQty { get; private set; }

    public string Uom { get; set; } = null!;

    public decimal PrevRate { get; set; }

    public decimal NewRate { get; set; }

    public decimal DiffRate { get; private set; }

    public string RateUom { get; set; } = null!;

    public decimal PrevTax { get; set; }

    public decimal NewTax { get; set; }

    public decimal DiffTax { get; private set; }

    public decimal PrevTotal { get; set; }

    public decimal NewTotal { get; set; }

    public decimal DiffTotal { get; private set; }

    public decimal PrevTotalWithTax { get; private set; }

    public decimal NewTotalWithTax { get; private set; }

    public decimal DiffTotalWithTax { get; private set; }

    public virtual InvoiceLineItem InvoiceLineItem { get; set; } = null!;
}
