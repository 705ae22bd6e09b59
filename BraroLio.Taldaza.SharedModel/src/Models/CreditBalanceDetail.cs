/*
 * One balance line of a credit balance file, linked by plain ids to the file, an invoice and a
 * jurisdiction, and scoped to an organisation.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class CreditBalanceDetail
{
    public int CreditBalanceDetailId { get; set; }
    public int JurisdictionId { get; set; }
    public int CreditBalanceFileId { get; set; }
    public int InvoiceId { get; set; }
    public decimal Balance { get; set; }
    public string? Comments { get; set; }
    public int OrgId { get; set; }
}
