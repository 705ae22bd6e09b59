/*
 * Lookup row linking a charge GL code and its description to an integer charge type.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class ChargeGlcode
{
    public int ChargeGlcodeId { get; set; }
    public string? ChargeGlcode1 { get; set; }
    public string? ChargeDescription { get; set; }
    public int ChargeType { get; set; }
}
