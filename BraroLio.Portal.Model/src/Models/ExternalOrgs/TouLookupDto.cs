/*
 * Pairs a timestamp Dt with a time-of-use classification string.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class TouLookupDto
{
    public DateTime Dt { get; set; }
    public string TouClassification { get; set; } = string.Empty;

}
