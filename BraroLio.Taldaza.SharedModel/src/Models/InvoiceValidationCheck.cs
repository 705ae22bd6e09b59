/*
 * Defines an invoice validation check with a code, name, text category and decimal priority, plus
 * flags for the invoice kinds it applies to.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceValidationCheck
{
    public int InvoiceValidationCheckId { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }
    public string? Category { get; set; }
    public string? Description { get; set; }
    public decimal Priority { get; set; }
    public bool IsMdpInvoiceCheck { get; set; }
    /// <summary>
    /// Defaults to true, whereas IsMdpInvoiceCheck defaults to false.
    /// </summary>
    public bool IsDistributorInvoiceCheck { get; set; } = true;
}
