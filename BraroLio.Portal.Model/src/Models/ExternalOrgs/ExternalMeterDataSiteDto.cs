/*
 * Pairs a site identifier with the time of its first read, if any.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class ExternalMeterDataSiteDto
{
  public string SiteIdentifier { get; set; } = string.Empty;
  
  
  
  
  public DateTime? FirstRead { get; set; }
  
}
