/*
 * Lookup of tariff codes with required code text, an optional description and an optional
 * DistributorId.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class TariffCode
{
    public int TariffCodeId { get; set; }

    public string Code { get; set; } = null!;

    public int? DistributorId { get; set; }

    public string? Description { get; set; } = null!;
}
