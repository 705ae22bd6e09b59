/*
 * One charge line on an invoice: period, quantities, rate, tax and totals, along with categories
 * and enum codes for time of use, source and charge type. A line can also point at a second
 * invoice that it adjusts, and it carries its adjustment breakdown rows.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

public class InvoiceLineItem
{
    public BillItemTou BillItemTouId { get; set; }

    public BillItemSource BillItemSourceId { get; set; }

    public BillItemChargeType BillItemChargeTypeId { get; set; }

    /// <summary>
    /// Nullable, so a line need not have an additional charge type.
    /// </summary>
    public AdditionalChargeType? AdditionalChargeTypeId { get; set; }

    public int InvoiceLineItemId { get; set; }

    public int InvoiceId { get; set; }

    public int LineNum { get; set; }

    public string? ProductOrTariffCode { get; set; }

    public string ItemCode { get; set; } = null!;

    public DateTime FromDate { get; set; }

    public DateTime ToDate { get; set; }

    public string BillText { get; set; } = null!;

    public decimal MeasuredQty { get; set; }

    public string? Ratchet { get; set; }

    public decimal Qty { get; set; }

    public string Uom { get; set; } = null!;

    public decimal ProRationAdj { get; set; }

    public decimal Losses { get; set; }

    public decimal Rate { get; set; }

    public string RateUom { get; set; } = null!;

    public decimal MoneyConversion { get; set; }

    public bool BillItem { get; set; }

    public decimal Total { get; set; }

    public string? TaxCode { get; set; }

    public decimal Tax { get; set; }

    /// <summary>
    /// Has a private setter and nothing in this class assigns it, unlike Total and Tax, which
    /// callers can set.
    /// </summary>
    public decimal TotalWithTax { get; private set; }

    public decimal Value { get; set; }

    public string? CustomProperties { get; set; }

    public string Category { get; set; } = null!;

    public string? SubCategory { get; set; }

    public string? AdditionalChargeRef { get; set; }

    /// <summary>
    /// Optional second link to an Invoice, separate from InvoiceId; this is why Invoice has two
    /// line-item collections.
    /// </summary>
    public int? AdjustedInvoiceId { get; set; }

    public string? AdjustedInvoiceNote { get; set; }

    public virtual Invoice? AdjustedInvoice { get; set; }

    public virtual ICollection<InvoiceLineAdjustmentBreakDown> InvoiceLineAdjustmentBreakDowns { get; set; } = new List<InvoiceLineAdjustmentBreakDown>();

    public virtual Invoice Invoice { get; set; } = null!;
}
