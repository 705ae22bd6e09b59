using System;

namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// A monthly charge total for an account, split by charge type, category and optional subcategory.
/// </summary>
public class MetricInvoiceChargeBreakDown
{
    public int MetricInvoiceChargeBreakDownId { get; set; }

    public int AccountId { get; set; }

    public DateTime MonthStart { get; set; }

    public string ChargeType { get; set; } = null!;

    public string Category { get; set; } = null!;

    public string? SubCategory { get; set; }

    public decimal TotalAmount { get; set; }

    public virtual Account Account { get; set; } = null!;
}
