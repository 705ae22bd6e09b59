/*
 * Join row mapping an internal DisputeCode to a jurisdiction-specific JurisdictionDisputeCode;
 * both navigations are required and start as null! until they are assigned.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeCodeJurisdictionMapping
{
    public int AlsalioDisputeCodeId { get; set; }
    public int TaldazaDisputeCodeId { get; set; }
    public int DisputeCodeJurisdictionMappingId { get; set; }

    public virtual JurisdictionDisputeCode TaldazaDisputeCode { get; set; } = null!;

    public virtual DisputeCode AlsalioDisputeCode { get; set; } = null!;
}
