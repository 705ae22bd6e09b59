/*
 * Lookup row pairing a jurisdiction id with its code and description.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class Jurisdiction
{
    public int JurisdictionId { get; set; }
    public string JurisdictionCode { get; set; }
    public string Description { get; set; }
}
