/*
 * Carries the tenant ID, client ID and client secret for an Azure app registration; each starts
 * null despite its non-nullable type.
 */
namespace BraroLio.Portal.Model;

public class AzureAppInfoModel
{
    public string TenantId { get; set; } = null!;
    public string ClientId { get; set; } = null!;
    public string ClientSecret { get; set; } = null!;
}
