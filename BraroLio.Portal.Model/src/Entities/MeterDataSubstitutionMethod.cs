/*
 * Lookup row that pairs an id with a substitution method name.
 */
namespace BraroLio.Portal.Model.Entities;

public class MeterDataSubstitutionMethod
{
    public int SubstitutionMethodId { get; set; }

    public string SubstitutionMethod { get; set; } = null!;
}
