/*
 * Plain data holder pairing an area code with a geo string.
 */
namespace BraroLio.Settlements.Model.Entities;

public class Area
{
    public string AreaCode { get; set; }

    public string Geo { get; set; }
}
