/*
 * Partial update for an area-region link: ApplyTo copies only the non-null properties, so a null
 * leaves the entity's value unchanged.
 */
namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaRegionUpdateDto
    {
        public void ApplyTo(Entities.AreaRegion entity)
        {
            if (Area != null)
                entity.Area = Area;
            if (Region != null)
                entity.Region = Region;
        }


        public string? Area { get; set; }
        public string? Region { get; set; }
    }
}
