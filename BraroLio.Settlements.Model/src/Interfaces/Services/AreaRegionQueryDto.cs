/*
 * Adds optional area and region filters to the shared query request.
 */
using System.ComponentModel.DataAnnotations;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaRegionQueryDto : Portal.Model.QueryRequest
    {
        public string? Area { get; set; }
        public string? Region { get; set; }

    }
}
