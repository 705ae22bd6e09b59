/*
 * Entry point to services that are not tied to an org. Each property builds a fresh wrapper around
 * the one HTTP client held here, so repeated reads give separate objects that share that client.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service;

public class PortalCore : ICore
{
    private readonly IHttpClientService _httpClient;

    public PortalCore(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// No wrapper is cached, so a caller that wants one object across several calls should keep the
    /// returned reference.
    /// </summary>
    public ILogin Login => new PortalLogin(_httpClient);
    /// <summary>
    /// The literal "core" is passed to these constructors, while PortalAddress and PortalAsyncJob
    /// take only the client because their routes are fixed under api/core.
    /// </summary>
    public IResource Resource => new PortalResource(_httpClient, "core");
    public IEvent Event => new PortalCoreEventsOrg(_httpClient, "core");
    public IAddress Address => new PortalAddress(_httpClient);

    public IReplicationJob ReplicationJobNode => new PortalReplicationJob(_httpClient, "core");
    public IReplicationActivity ReplicationActivityNode => new PortalReplicationActivity(_httpClient, "core");
    public IReplicationLog ReplicationLog => new PortalReplicationLog(_httpClient, "core");
    public IAsyncJob AsyncJob => new PortalAsyncJob(_httpClient);
    public IMarket Market => new PortalMarket(_httpClient);

    public IPpProduct PpProduct => new PortalPpProduct(_httpClient);

    public IPpProductPeriod PpProductPeriod => new PortalProductPeriodService(_httpClient);
}
