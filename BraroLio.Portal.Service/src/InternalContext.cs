using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Entities;
using Common.Interface;
using Common.Models;
using Common.Enums;
using Common.Exceptions;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Service.FileCreationServices;
using BraroLio.Portal.Service.OrgDbSettings;
using BraroLio.Portal.Service.OrgServices.Files;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace BraroLio.Portal.Service;

/// <summary>
/// Carries one request's caller, org, requested permissions and shared services. The login, org and
/// user start unset and must be assigned before ValidatePermissions or OrgService is used.
/// </summary>
public class InternalContext
{
    #region Fields

    private IServiceProvider serviceProvider;
    private const string NullInInternalContext = "Null in InternalContext";
    private IOrgServiceFactory orgServiceFactory;
    private ICoreRepo coreRepo;
    private ISecurityService securityService;
    private IAsyncService asyncService;
    private List<(string, Permission)> permissionsRequested;
    private IStorageProvider storageService;
    private IEmailServiceFactory emailServiceFactory;
    private ISMSServiceFactory smsServiceFactory;
    private ITemplateService templateService;
    private ServiceSettings settings;
    private IFileRequestHandlerFactory fileDownloadRequestFactory;
    private IDateTimeProvider dateTimeProvider;
    private MasterService masterService;
    private IOrgSettingFinder orgSettingFinder;

    /// <summary>
    /// Name of the Contexted instance being requested. Must be set for permissions checks.
    /// </summary>
    private string? _instanceName;

    /// <summary>
    /// Entity Login for the User requesting the work
    /// </summary>
    private Login? _entityLogin;

    /// <summary>
    /// Entity Org containing the User and Login requesting the work
    /// </summary>
    private Org? _entityOrg;

    /// <summary>
    /// User entity for the Login and Org Requesting the work
    /// </summary>
    private UserItemDto? _userItemDto;

    /// <summary>
    /// Org Service for the entityOrg 
    /// </summary>
    private IExternalOrgService _orgService;

    #endregion

    /// <summary>
    /// The permissions list is kept by reference, not copied, so later changes to it by the caller
    /// are seen by ValidatePermissions.
    /// </summary>
    public InternalContext(IServiceProvider serviceProvider, IOrgServiceFactory org, ILogger log,
        ICoreRepo coreRepo, ISecurityService securityService, IAsyncService asyncService,
        List<(string, Permission)> permissionsRequested, IStorageProvider storageService,
        IEmailServiceFactory emailServiceFactory,
        ISMSServiceFactory smsServiceFactory,
        ITemplateService templateService,
        ServiceSettings settings,
        IFileRequestHandlerFactory fileDownloadRequestFactory,
        IDateTimeProvider dateTimeProvider,
        MasterService masterService,
        IOrgSettingFinder orgSettingFinder)
    {
        this.serviceProvider = serviceProvider;
        orgServiceFactory = org;
        this.coreRepo = coreRepo;
        this.securityService = securityService;
        this.asyncService = asyncService;
        this.permissionsRequested = permissionsRequested;
        this.storageService = storageService;
        this.emailServiceFactory = emailServiceFactory;
        this.smsServiceFactory = smsServiceFactory;
        this.templateService = templateService;
        this.settings = settings;
        this.fileDownloadRequestFactory = fileDownloadRequestFactory;
        this.dateTimeProvider = dateTimeProvider;
        this.masterService = masterService;
        this.orgSettingFinder = orgSettingFinder;
        Log = log;
        // Stays "ENTITY" until a caller sets it. Exception contexts pick up whatever value it
        // holds when they are built.
        EntityName = "ENTITY";
    }

    #region Public Interfaces

    /// <summary>
    /// Service Provider contained in this Context. Primarily use for constructing new Services.
    /// </summary>
    public IServiceProvider ServiceProvider => serviceProvider;

    /// <summary>
    /// Call to return a Service Provided by the Context ServiceProvider
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetService<T>()
    where T : notnull
    {
        return serviceProvider.GetRequiredService<T>();
    }

    /// <summary>
    /// Logger supplied by the Context 
    /// </summary>
    public ILogger Log { get; }

    /// <summary>
    /// Name of the Entity the service action is being performed for.
    /// </summary>
    public string EntityName { get; set; }

    /// <summary>
    /// A new calculator is built on every read, so repeated reads never share state.
    /// </summary>
    public IBusinessDayCalculator BusinessDayCalculator => new BusinessDayCalculatorService(CoreRepo, dateTimeProvider);

    public IPpCommonService PpCommonService => new BraroLio.Portal.Service.ProgressivePurchasing.PpCommonService(CoreRepo);

    /// <summary>
    /// Request to get un filed report data for a site
    /// </summary>
    public IFileRequestHandlerFactory FileDownloadRequestFactory =>
        fileDownloadRequestFactory ??
        throw new ArgumentNullException(nameof(fileDownloadRequestFactory), NullInInternalContext);

    public ServiceSettings Settings =>
        settings ??
        throw new ArgumentNullException(nameof(settings), NullInInternalContext);

    public IEmailServiceFactory EmailServiceFactory =>
        emailServiceFactory ??
        throw new ArgumentNullException(nameof(emailServiceFactory), NullInInternalContext);

    public ISMSServiceFactory SMSServiceFactory =>
        smsServiceFactory ??
        throw new ArgumentNullException(nameof(smsServiceFactory), NullInInternalContext);

    /// <summary>
    /// Template Service for loading and generating content via templates
    /// </summary>
    public ITemplateService TemplateService =>
        templateService ??
        throw new ArgumentNullException(nameof(templateService), NullInInternalContext);

    /// <summary>
    /// SecurityService for payment specific service actions
    /// </summary>
    public ISecurityService Security => securityService;

    /// <summary>
    /// CoreRepo for payment specific service actions
    /// </summary>
    public ICoreRepo CoreRepo => coreRepo;

    /// <summary>
    /// Master data service
    /// </summary>
    public MasterService MasterService => masterService;

    /// <summary>
    /// Access all settings requests.
    /// </summary>
    public IOrgSettingFinder OrgSettingFinder => orgSettingFinder;

    /// <summary>
    /// Async ServiceProvider for performing background work directed by the action.
    /// </summary>
    public IAsyncService AsyncService =>
        asyncService ??
        throw new ArgumentNullException(nameof(asyncService), NullInInternalContext);

    public IStorageProvider Storage =>
        storageService ??
        throw new ArgumentNullException(nameof(storageService), NullInInternalContext);

    public BraroLio.Portal.Model.Interface.ProgressivePurchasing.IVolumeWeightedAvgPriceService VolumeWeightedAvgPriceService => 
        new BraroLio.Portal.Service.OrgServices.ProgressivePurchasing.VolumeWeightedAvgPriceService(CoreRepo);

    /// <summary>
    /// Login Entity for the User and Org that requested the action.
    /// </summary>
    public Login EntityLogin
    {
        // Throws until a login has been assigned, unlike the org and user getters, which throw
        // ArgumentNullException.
        get => _entityLogin ?? throw new InvalidOperationException();
        set
        {
            ArgumentNullException.ThrowIfNull(value, nameof(Login));
            _entityLogin = value;
        }
    }

    /// <summary>
    /// True when no org is bound yet or the bound org has a different code, meaning the caller must
    /// load and set the org.
    /// </summary>
    public bool OrgRequired(string orgCode) => _entityOrg == null || _entityOrg.OrgCode != orgCode;

    /// <summary>
    /// Org Entity the service action request is bound too
    /// </summary>
    public Org EntityOrg
    {
        get
        {
            ArgumentNullException.ThrowIfNull(_entityOrg, nameof(Org));
            return _entityOrg;
        }
        set
        {
            ArgumentNullException.ThrowIfNull(value, nameof(Org));
            _entityOrg = value;
        }
    }

    /// <summary>
    /// True when the user or login is missing, or the user does not match the bound org and login.
    /// The org is assumed set here: if the user and login are set but the org is not, this throws
    /// NullReferenceException.
    /// </summary>
    public bool UserRequired()
    {
        return _userItemDto == null ||
               _entityLogin == null ||
               _userItemDto.OrgId != _entityOrg!.OrgId ||
               _userItemDto.LoginId != _entityLogin.LoginId;
    }

    /// <summary>
    /// User Entity the service action request is being performed for.
    /// User is a DTO generated from the intersection of the Org and Login provided.
    /// </summary>
    public UserItemDto UserItemDto
    {
        get
        {
            ArgumentNullException.ThrowIfNull(_userItemDto, nameof(User));
            return _userItemDto;
        }
        set
        {
            ArgumentNullException.ThrowIfNull(value, nameof(User));
            _userItemDto = value;
        }
    }

    /// <summary>
    /// Name identifier of the instance of the Resource of target of the service ation.
    /// </summary>
    public string? InstanceName
    {
        get => _instanceName;
        set
        {
            // Null and empty are both rejected, so once set the instance name can never be
            // cleared.
            ArgumentException.ThrowIfNullOrEmpty(value, "Instance name");
            _instanceName = value;
        }
    }

    /// <summary>
    /// From the permissions supplied to the Context, verify user is allowed to perform the requested actions
    /// </summary>
    /// <exception cref="AlsalioAccessDeniedException"></exception>
    public void ValidatePermissions()
    {
        // Inactive users and logins are refused before any resource is checked, whatever
        // permissions were requested.
        if (!UserItemDto.IsActive || EntityLogin.Status != LoginStatus.Active)
        {
            throw new AlsalioAccessDeniedException();
        }

        // Each requested pair is checked in turn, and the first failure ends the loop. An empty
        // list passes once the active checks succeed.
        foreach ((string resource, Permission permission) in permissionsRequested)
        {
            Resource r = this.Security.GetResource(resource);
            // With no instance name the instance is checked as an empty string against the
            // resource's own name.
            Dictionary<string, string> instances = new() { { r.ResourceName, _instanceName ?? string.Empty } };
            Security.ValidateResourceAccess(this.UserItemDto, r, permission, instances);
        }
    }

    public bool IsUserAdminOrOwner => UserItemDto.IsOwner || UserItemDto.IsAdmin;

    /// <summary>
    /// True only for a plain member: not org owner or admin, and not a platform admin or owner on
    /// the login.
    /// </summary>
    public bool IsUserRole => !IsUserAdminOrOwner && !EntityLogin.IsAlsalioAdmin && !EntityLogin.IsAlsalioOwner;

    /// <summary>
    /// Service specific to the Org that has been requested by the action.
    /// </summary>
    public IExternalOrgService OrgService
    {
        get
        {
            // The service is fetched once and cached for the life of the context. A later change
            // of EntityOrg does not replace it.
            _orgService ??= orgServiceFactory.GetOrgService(EntityOrg.OrgCode);
            return _orgService ??
                throw new AlsalioConfigurationException("OrgService null in InternalContext");
        }
    }

    #endregion

    #region Context support
    
    public IExceptionContext GetExceptionContext()
    {
        // With no login set, the user identifier is an empty string, so this can be called before
        // authentication finishes.
        return new ExceptionContext(EntityName, _entityLogin?.UserIdentifier ?? string.Empty, string.Empty, string.Empty);
    }

    public IExceptionContext GetExceptionContext(string message, eSeverityLevel severityLevel)
    {
        return new ExceptionContext(EntityName, _entityLogin?.UserIdentifier ?? string.Empty,
            message, string.Empty, null, null, severityLevel);
    }

    public IExceptionContext GetExceptionContext(string message, Exception exception, eSeverityLevel severityLevel)
    {
        return new ExceptionContext(EntityName, _entityLogin?.UserIdentifier ?? string.Empty,
            message, string.Empty, exception, null, severityLevel);
    }

    #endregion


   
}
