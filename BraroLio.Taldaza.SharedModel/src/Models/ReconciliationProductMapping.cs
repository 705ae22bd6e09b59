/*
 * Entity that maps a participant to a ProductItemId, optionally narrowed by distributor, tariff
 * code, TouClass, step number and line description, with IsEnabled and IsMdpMapping flags.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class ReconciliationProductMapping
{
    public int ProductMappingId { get; set; }

    public int ParticipantId { get; set; }

    /// <summary>
    /// Nullable keys here pair with the optional Distributor and TouClass navigations below.
    /// </summary>
    public int? DistributorId { get; set; }

    public string? TarrifCode { get; set; }

    public int? TouClassId { get; set; }

    public int? StepNumber { get; set; }

    public string? LineDescription { get; set; }

    public string? ProductItemId { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsMdpMapping { get; set; }

    public virtual Distributor? Distributor { get; set; }

    /// <summary>
    /// The participant relation is required; null! only suppresses nullable warnings until it is
    /// loaded.
    /// </summary>
    public virtual Participant Participant { get; set; } = null!;

    public virtual TouClass? TouClass { get; set; }
}
