/*
 * Holds query filters for area case details on top of the shared query request; every filter is
 * nullable, so a caller can leave any of them unset.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Enums;
namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class AreaCaseDetailQueryDto : QueryRequest
    {
        public bool? LatestCase { get; set; }
        public bool? BillingMeterDataProcessed { get; set; }
        public int? ContractYear { get; set; }
        public int? Weekno { get; set; }
        public string? SettlementCase { get; set; }
        public SettlementRunStatus? SettlementStatus { get; set; }

    }

}
