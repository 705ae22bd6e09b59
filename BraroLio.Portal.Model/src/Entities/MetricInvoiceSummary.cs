using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// A monthly invoice summary for an account: invoice count and amounts for total, paid, unpaid,
/// overdue and, optionally, not overdue.
/// </summary>
public class MetricInvoiceSummary
{
    public int MetricInvoiceSummaryId { get; set; }

    public int AccountId { get; set; }

    public DateTime MonthStart { get; set; }

    /// <summary>
    /// Computed, not stored. It adds one month and subtracts a day: from the 1st of a 31-day month
    /// it gives the 31st, and from the 15th it gives the 14th of the next month.
    /// </summary>
    [NotMapped]
    public DateTime MonthEnd => MonthStart.AddMonths(1).AddDays(-1);

    public int TotalInvoices { get; set; }

    public decimal TotalAmount { get; set; }

    public decimal TotalPaid { get; set; }

    public decimal TotalUnpaid { get; set; }

    public decimal TotalOverdue { get; set; }

    public decimal? TotalNotOverdue { get; set; }

    public virtual Account Account { get; set; } = null!;
}
