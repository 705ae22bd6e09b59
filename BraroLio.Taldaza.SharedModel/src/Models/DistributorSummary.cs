/*
 * Aggregate view of one distributor: its name, the count of invoices due, the next due date, and
 * the due and disputed amounts.
 */
using System;

namespace BraroLio.Taldaza.SharedModel.Models;

public class DistributorSummary
{
    public string DistributorName { get; set; } = string.Empty;
    public int InvoicesDue { get; set; }
    public DateOnly? NextDueDate { get; set; }
    public decimal DueAmount { get; set; }
    public decimal DisputedAmount { get; set; }
}
