/*
 * Lookup row pairing a numeric invoice status id with a code and description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceTaldazaStatus
{
    public int StatusId { get; set; }
    public string? Code { get; set; }
    public string? Description { get; set; }
}
