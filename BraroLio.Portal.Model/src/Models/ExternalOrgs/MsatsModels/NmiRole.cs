/*
 * Records which Party holds which Role for an Nmi between FromDate and ToDate.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;

public class NmiRole
{
    public string Nmi { get; set; } = string.Empty;
    public string Party { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }

}
