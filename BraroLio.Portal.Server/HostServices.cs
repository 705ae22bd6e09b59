using BraroLio.Portal.Model.ExternalOrgs;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.Resolvers;
using BraroLio.Stubs.BillingSystem;

namespace BraroLio.Portal.Server;

/// <summary>
/// The address the portal is reached at, from the current request.
/// </summary>
public class HostResolver(IHttpContextAccessor accessor) : IHostResolver
{
    private HttpRequest Request => accessor.HttpContext?.Request
        ?? throw new InvalidOperationException("The host address is known only during a request.");

    public string GetBaseUrl() => $"{Request.Scheme}://{Request.Host}{Request.PathBase}/";

    public string GetCurrentRequestUrl() => $"{Request.Scheme}://{Request.Host}{Request.PathBase}{Request.Path}{Request.QueryString}";
}

/// <summary>
/// The orgs' own systems (their billing and meter databases): the org settings ExternalOrgProvider and
/// ExternalOrgProviderConnection name them. "BillingSystem" is the billing-system stand-in over its store
/// in the named database (empty: the portal's own); an org without a provider gets none, so the context
/// reports a configuration error when a job asks.
/// </summary>
public class OrgServiceFactory(ICoreRepo repo, IConfiguration config) : IOrgServiceFactory
{
    public IExternalOrgService GetOrgService(string org) =>
        Connection(org) is { } connection ? new ExternalOrgService(new BillingSystemDataService(connection)) : null!;

    public bool IsConfiguredForDataSync(string org) => false;

    /// <summary>
    /// The billing-system store's connection for the org, when its provider setting names the stand-in.
    /// </summary>
    private string? Connection(string org)
    {
        var settings = repo.OrgSettings.Items.Where(x => x.Org.OrgCode == org &&
                (x.SettingName == nameof(OrgSettings.ExternalOrgProvider) || x.SettingName == nameof(OrgSettings.ExternalOrgProviderConnection)))
            .ToDictionary(x => x.SettingName!, x => x.SettingValue);
        if (settings.GetValueOrDefault(nameof(OrgSettings.ExternalOrgProvider)) != BillingSystemDataService.ProviderName) return null;
        var connection = settings.GetValueOrDefault(nameof(OrgSettings.ExternalOrgProviderConnection));
        return string.IsNullOrWhiteSpace(connection) ? config.GetConnectionString("Core") : connection;
    }

    /// <summary>
    /// Creates the store of every org whose settings name the billing-system stand-in, so it can be filled before first use.
    /// </summary>
    public void CreateStores()
    {
        foreach (var org in repo.Orgs.Items.Select(x => x.OrgCode).ToList())
            if (Connection(org) is { } connection) BillingStore.EnsureCreated(connection);
    }
}
