/*
 * Holds one master record for an Nmi, valid from FromDate to ToDate. It carries region, area, node
 * and loss factor codes, status, classification and optional embedded network identifiers.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;

public class NmiMaster
{
    public string Nmi { get; set; } = string.Empty;
    /// <summary>
    /// The two embedded network identifiers are the only nullable fields; the other strings default
    /// to empty.
    /// </summary>
    public string? ParentEmbeddedNetworkIdentifier { get; set; }
    public string? ChildEmbeddedNetworkIdentifier { get; set; }
    public string TransmissionNodeIdentifier { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string DistributionLossFactorCode { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string NmiClassificationCode { get; set; } = string.Empty;
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }


}
