/*
 * One measured value for an invoice: a named Measure over a FromDate–ToDate span, with an optional
 * unit, tied to its Invoice by InvoiceId.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class InvoiceHistoryItem
{
    public int Id { get; set; }

    public int InvoiceId { get; set; }

    public string Measure { get; set; } = null!;

    public DateTime FromDate { get; set; }

    public DateTime ToDate { get; set; }

    public decimal Value { get; set; }

    public string? UoM { get; set; }

    public virtual Invoice Invoice { get; set; } = null!;
}
