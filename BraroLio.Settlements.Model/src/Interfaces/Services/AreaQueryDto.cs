/*
 * Holds optional filters for querying areas on top of the shared query request; each is nullable,
 * so any can be left unset.
 */
using System.ComponentModel.DataAnnotations;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaQueryDto : Portal.Model.QueryRequest
    {
        public string? AreaCode { get; set; }
        public int? ContractYear { get; set; }
        public string? ParticipantCode { get; set; }
        public string? Mdp { get; set; }
        public string? RegionCode { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }

    }
}
