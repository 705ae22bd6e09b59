/*
 * One invoice line of an outstanding invoice file, linked by plain ids to the file, an invoice and
 * a jurisdiction, with dispute and comment text.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class OutstandingInvoiceDetail
{
    public int OutstandingInvoiceDetailId { get; set; }
    public int JurisdictionId { get; set; }
    public int OutstandingInvoiceFileId { get; set; }
    public int InvoiceId { get; set; }
    public string? Dispute { get; set; }
    public string? Comments { get; set; }
    public int OrgId { get; set; }
}
