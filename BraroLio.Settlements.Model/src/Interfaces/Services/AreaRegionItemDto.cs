/*
 * Projects area-region link entities into rows of area and region strings; the projection is
 * deferred until the query is enumerated.
 */
using FluentValidation;
using System.Linq;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaRegionItemDto
    {
        public static IQueryable<AreaRegionItemDto> Select(IQueryable<Entities.AreaRegion> source)
        {
            return source.Select(v => new AreaRegionItemDto
            {
                Area = v.Area,
                Region = v.Region,
            });
        }

        public string Area { get; set; } = string.Empty;
        public string Region { get; set; } = string.Empty;


    }


}
