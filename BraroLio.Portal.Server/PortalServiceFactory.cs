using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.FileCreationServices;
using BraroLio.Portal.Service.OrgDbSettings;
using BraroLio.Portal.Service.OrgServices.Files;

namespace BraroLio.Portal.Server;

/// <summary>
/// Builds Portal.Service's Service for one request: the caller's identity, the permissions the route asks for,
/// and the request's scoped services.
/// </summary>
public class PortalServiceFactory(IServiceProvider services, IIdentityResolver identityResolver, ILogger<Service.Service> log)
{
    private T Get<T>() where T : notnull => services.GetRequiredService<T>();

    public Service.Service Create(params (string action, Permission permission)[] permissions) =>
        new(services,
            Get<IOrgServiceFactory>(),
            log,
            identityResolver.Resolve(),
            Get<ICoreRepo>(),
            Get<ISecurityService>(),
            Get<IAsyncService>(),
            Get<IStorageProvider>(),
            Get<IEmailServiceFactory>(),
            Get<ISMSServiceFactory>(),
            Get<ITemplateService>(),
            Get<ServiceSettings>(),
            Get<IFileRequestHandlerFactory>(),
            Get<IDateTimeProvider>(),
            permissions.ToList(),
            Get<MasterService>(),
            Get<IOrgSettingFinder>());
}

/// <summary>
/// The API's controllers: each action builds the request's Service through Portal.
/// </summary>
[TypeFilter(typeof(EventLogFilter))]
public abstract class PortalControllerBase : ControllerBase
{
    protected PortalServiceFactory Portal => ActivatorUtilities.CreateInstance<PortalServiceFactory>(HttpContext.RequestServices);
}
