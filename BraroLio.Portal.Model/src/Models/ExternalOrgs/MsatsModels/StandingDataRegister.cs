/*
 * Describes one meter register, keyed by Nmi, Suffix, SerialNumber and RegisterId, with its
 * NetworkTariffCode and status for a FromDate–ToDate span.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;

public class StandingDataRegister
{
    public string Nmi { get; set; } = string.Empty;
    public string Suffix { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
    public string RegisterId { get; set; } = string.Empty;
    public string NetworkTariffCode { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }

}
