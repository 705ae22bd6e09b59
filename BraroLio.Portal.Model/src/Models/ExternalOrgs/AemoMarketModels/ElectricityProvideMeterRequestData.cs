/*
 * Holds the query for a meter's data by Nmi, role, participant code and Mdp, over a
 * FromDate–ToDate window.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.AemoMarketModels;

public class ElectricityProvideMeterRequestData
{
    public string? Nmi { get; set; }
    public string? Role { get; set; }
    public string? ParticipantCode { get; set; }
    public string? Mdp { get; set; }
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }

    
}
