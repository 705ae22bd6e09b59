/*
 * Plain data holder linking an area to a region by string.
 */
namespace BraroLio.Settlements.Model.Entities;

public class AreaRegion
{
    public string Area { get; set; }

    public string Region { get; set; }
}
