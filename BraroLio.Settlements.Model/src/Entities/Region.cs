/*
 * Plain region lookup of code, state and Geo, all nullable strings.
 */
namespace BraroLio.Settlements.Model.Entities
{
    public class Region
    {
        public string? RegionCode { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }

        public Region(){}
    }
}
