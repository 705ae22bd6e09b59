/*
 * Partial update for an area: ApplyTo overwrites AreaCode and Geo only when they are non-null and
 * leaves the entity's other values alone.
 */
namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaUpdateDto
    {
        public void ApplyTo(Entities.Area entity)
        {
            if (AreaCode != null)
                entity.AreaCode = AreaCode;
            if (Geo != null)
                entity.Geo = Geo;
        }


        public string? AreaCode { get; set; }
        public string? Geo { get; set; }
    }
}
