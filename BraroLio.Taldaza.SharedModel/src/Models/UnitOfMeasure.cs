/*
 * Unit of measure with an optional base unit id and conversion factor, plus the invoice line items
 * that use it.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Models;

public class UnitOfMeasure
{
    public int UomId { get; set; }

    public string Description { get; set; } = null!;

    public int? BaseUomId { get; set; }

    /// <summary>
    /// Only stored here; no code in this type applies the factor.
    /// </summary>
    public decimal? Conversion { get; set; }

    public virtual ICollection<InvoiceLineItem> InvoiceLineItems { get; set; } = new List<InvoiceLineItem>();
}
