using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.Resolvers;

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
/// The orgs' external systems (their own billing/meter databases, setting ExternalOrgProvider) are
/// not connected here: no org has one, so the context reports a configuration error when a job asks.
/// </summary>
public class OrgServiceFactory : IOrgServiceFactory
{
    public IExternalOrgService GetOrgService(string org) => null!;

    public bool IsConfiguredForDataSync(string org) => false;
}
