/*
 * Maps a network tariff code, component code and integer step number to a product id, line
 * description and product item name.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class ProductMapping
{
    public int ProductMappingId { get; set; }
    public int? Pid { get; set; }
    public string? Network { get; set; }
    public string? NetworkTariffCode { get; set; }
    public string? NetworkComponentCode { get; set; }
    public int? StepNumber { get; set; }
    public string? LineDescription { get; set; }
    public string? ProductItemName { get; set; }
}
