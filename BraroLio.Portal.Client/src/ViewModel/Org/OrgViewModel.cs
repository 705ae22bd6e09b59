/*
 * Minimal org reference: id, name and code, each of which may be null.
 */
namespace BraroLio.Portal.Client.ViewModel.Org;

public class OrgViewModel
{
    public int? OrgId { get; set; }
    public string? OrgName { get; set; }
    public string? OrgCode { get; set; }
}
