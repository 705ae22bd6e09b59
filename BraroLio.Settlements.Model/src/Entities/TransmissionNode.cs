/*
 * Plain lookup of a transmission node by its Tni, with description, area, region and Geo, all
 * nullable.
 */
namespace BraroLio.Settlements.Model.Entities
{
    public class TransmissionNode
    {
        public string? Tni { get; set; }
        public string? Description { get; set; }
        public string? Area { get; set; }
        public string? Region { get; set; }
        public string? Geo { get; set; }

        public TransmissionNode(){}
    }
}
