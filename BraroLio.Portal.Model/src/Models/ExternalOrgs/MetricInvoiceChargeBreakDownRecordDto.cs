namespace BraroLio.Portal.Model.Models.ExternalOrgs;

/// <summary>
/// One month's invoice charges of an account for one charge type and category, as the external
/// system reports them; the source of a MetricInvoiceChargeBreakDown row.
/// </summary>
public class MetricInvoiceChargeBreakDownRecordDto
{
    public DateTime MonthStart { get; set; }
    public string ChargeType { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string? SubCategory { get; set; }
    public decimal TotalAmount { get; set; }
}
