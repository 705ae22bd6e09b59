/*
 * Lookup row that pairs an id with an optional substitution reason text.
 */
namespace BraroLio.Portal.Model.Entities;

public class MeterDataSubstitutionReason
{
    public int SubstitutionReasonId { get; set; }

    public string? SubstitutionReason { get; set; }
}
