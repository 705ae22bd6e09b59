using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service.CoreServices;
using BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;
using BraroLio.Portal.Service.OrgServices;

namespace BraroLio.Portal.Service;

/// <summary>
/// The server's ICore: hands out the core (administration) services over the shared context; each
/// property read builds a new service. With bindCoreOrg, the services that check permissions first
/// bind the context to the "core" org and the caller's user in it (Security.GetOrg/GetUser),
/// as OrgServiceInstance does for an org code.
/// </summary>
public class Core : ICore
{
    public const string CoreOrgCode = "core";

    private readonly InternalContext _internalContext;
    private readonly bool _bindCoreOrg;

    public Core(InternalContext internalContext, bool bindCoreOrg)
    {
        _internalContext = internalContext;
        _bindCoreOrg = bindCoreOrg;
    }

    private InternalContext CoreContext
    {
        get
        {
            if (_bindCoreOrg)
            {
                if (_internalContext.OrgRequired(CoreOrgCode))
                    _internalContext.EntityOrg = _internalContext.Security.GetOrg(_internalContext.EntityLogin, CoreOrgCode);
                if (_internalContext.UserRequired())
                    _internalContext.UserItemDto = _internalContext.Security.GetUser(_internalContext.EntityLogin, _internalContext.EntityOrg);
            }
            return _internalContext;
        }
    }

    public ILogin Login => new LoginService(CoreContext);
    public IResource Resource => new ResourceService(CoreContext);
    public IEvent Event => new EventService(CoreContext, CoreOrgCode);
    public IAddress Address => new AddressService(CoreContext);
    public IReplicationJob ReplicationJobNode => new ReplicationJobNodeService(CoreContext);
    public IReplicationActivity ReplicationActivityNode => new ReplicationActivityService(CoreContext);
    public IReplicationLog ReplicationLog => new ReplicationLogService(CoreContext);
    public IAsyncJob AsyncJob => new AsyncJobService(_internalContext);
    public IMarket Market => new MarketService(_internalContext);
    public IPpProduct PpProduct => new PpProductService(_internalContext);
    public IPpProductPeriod PpProductPeriod => new PpProductPeriodService(_internalContext);
}
