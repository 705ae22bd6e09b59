/*
 * Acts as a hub that holds the navigation manager, API service, memory cache, client security
 * service and a Configuration built from TenantConfig. It hands out helper objects (navigation,
 * cache API, user and org services) that each get this instance as their parent. LoginAsync and
 * OrgAsync load the caller's login data or per-org user data through MemoryCacheApi. When the user
 * is missing or the lookup fails, they return placeholder DTOs instead of throwing. OrgCode
 * resolves the current organisation from the URL parameter first, then from the host. TenantConfig
 * carries a default tenant item plus a list of items, each naming hosts, org codes, branding and
 * light and dark palettes.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.Extensions;
using System.Security.Principal;
using System;
using Microsoft.Extensions.Caching.Memory;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.General;

public class AlsalioPortalService
{

    private readonly Configuration _Configuration;
    private readonly NavigationManager _navigationManager;
    private readonly Model.Interface.IService _apiService;
    private readonly IMemoryCache _memoryCache;
    private readonly ClientSecurityService.ClientSecurityService _clientSecurityService;

    public AlsalioPortalService(
        TenantConfig tenantConfig,
        NavigationManager navigationManager, 
        Model.Interface.IService service,
        IMemoryCache memoryCache,
        ClientSecurityService.ClientSecurityService clientSecurityService)
    {
        // Configuration is the only member built here rather than injected; it receives this
        // instance so it can reach back to the service.
        _Configuration = new Configuration(this, tenantConfig);
        _navigationManager = navigationManager;
        _apiService = service;
        _memoryCache = memoryCache;
        _clientSecurityService = clientSecurityService;
    }

    /// <summary>
    /// A new wrapper is returned on each call; it only holds references, so discarding it loses
    /// nothing.
    /// </summary>
    public NavigationServices Navigation()
    {
        return new NavigationServices(this, _navigationManager );
    }

    public Configuration Configuration => _Configuration;


    /// <summary>
    /// A new instance is created on every get. Its cached values live in the injected IMemoryCache
    /// and its semaphores are static, so separate instances still share data and locks.
    /// </summary>
    public MemoryCacheApi MemoryCacheApi
    {
        get { return new MemoryCacheApi(this, _apiService, _memoryCache); }
    }
    public Model.Interface.IService Api => _apiService;


    public async Task<AuthenticatedUserService> LoginAsync(ClaimsPrincipal user, bool isForce = false)
    {
        // A null principal gets an empty LoginDataDto with no API call, and the null user is
        // passed on as is.
        if (user is null)
        {
            return new AuthenticatedUserService(parent: this, user: user, loginData:  new Model.Interface.LoginDataDto());
        }

        // isForce skips the cached copy and overwrites it; the principal's Id() is part of the
        // cache key.
        var login = await MemoryCacheApi.MyLoginData(user.Id(), isForce);
        return new AuthenticatedUserService(parent: this, user: user, loginData: login );
    }
    public async Task<OrgService> OrgAsync(ClaimsPrincipal user, string org, bool isForce = false)
    {
        // A null user or blank org yields an anonymous placeholder (UserId -1, InvalidUser true)
        // with a null principal, and no backend call is made.
        if (user is null || string.IsNullOrWhiteSpace(org))
        {
            Console.WriteLine("OrgAsync  - No User");
            var anonymous = new UserDataDto() { InvalidUser = true, UserId = -1, Name = "Anonymous" };
            return new OrgService(org: org, userInfo: anonymous, parent: this, claimsPrincipal: null, clientSecurityService: _clientSecurityService);
        }
        // Any exception from the lookup is caught, so callers always receive an OrgService; the
        // fallback marks the user invalid but keeps the principal and copies its claims.
        try
        {
            var userInAnOrg = await  MemoryCacheApi.MyUserData(org, user.Id(), isForce);
            return new OrgService(org: org, userInfo: userInAnOrg, parent: this, claimsPrincipal: user, clientSecurityService: _clientSecurityService);
        }
        catch (Exception ex)
        {
            Console.WriteLine("OrgAsync " + ex.Message);
            var invalidUser = new UserDataDto()
            {
                InvalidUser = true,
                UserId = -1,
                Email = user.Email(),
                UserName = user.Name(),
                Name = user.Name(),
                UserIdentifier = user.Id(),
                PictureUrl = user.Picture()
            };
            return new OrgService(org: org, userInfo: invalidUser, parent: this, claimsPrincipal: user, clientSecurityService: _clientSecurityService);
        }
    }


    public AuthenticatedAlsalioPortalService AuthenticatedAlsalio(ClaimsPrincipal claimsPrincipal)
    {
        return new AuthenticatedAlsalioPortalService(this, claimsPrincipal);
    }

    /// <summary>
    /// Precedence: an org given in the URL parameter wins, then the host-inferred org when
    /// OrgAvailable says one exists, else an empty string. For example, a parameter of "abc"
    /// returns "abc" whatever the host is.
    /// </summary>
    public string OrgCode
    {
        get
        {
            var paramOrg = _navigationManager.OrgCode();
            if (!string.IsNullOrEmpty(paramOrg))
            {
                return paramOrg; // Requesting a org by param
            }
            if (_navigationManager.OrgAvailable(_Configuration))
            {
                return _navigationManager.InferOrgFromHost(_Configuration);
            }


            return string.Empty;
        }

    }
}


/// <summary>
/// Holds a fallback Default item and a list of per-tenant items; both start non-null, so reading
/// them never needs a null check.
/// </summary>
public class TenantConfig
{
    public TenantConfigItem Default { get; set; } = new TenantConfigItem();
    public List<TenantConfigItem> TenantList { get; set; } = new List<TenantConfigItem>();


    public class TenantConfigItem
    {
        /// <summary>
        /// Empty arrays by default, so a tenant with no hosts or orgs configured is an empty list
        /// rather than null.
        /// </summary>
        public string[] Hosts { get; set; } = [];
        public string[] Orgs { get; set; } = [];


        public bool? DarkNode { get; set; }
        /// <summary>
        /// The null! initialisers only silence nullable warnings; these strings stay null until
        /// assigned.
        /// </summary>
        public string MenuPageLogoWebUrl { get; set; } = null!;

        public string PrintHeaderLogoUrl { get; set; } = null!;

        public MudBlazor.Typography? Typography { get; set; }

        public List<Model.Configurations.DefaultHomeOption> DefaultHomeOptions { get; set; } = [];
        public string[] ComponentColorPalette { get; set; } = [];

        public string Auth0Org { get; set; } = string.Empty;

        public string Auth0Connection { get; set; } = string.Empty;

        /// <summary>
        /// Each palette starts as a new instance whose colour strings are all null until set.
        /// </summary>
        public TenantPalette PaletteDark { get; set; } = new TenantPalette();
        public TenantPalette PaletteLight { get; set; } = new TenantPalette();

    }
    public class TenantPalette
    {
        public string Primary { get; set; } = null!;
        public string PrimaryLighten { get; set; } = null!;
        public string PrimaryDarken { get; set; } = null!;
        public string Secondary { get; set; } = null!;
        public string SecondaryLighten { get; set; } = null!;
        public string SecondaryDarken { get; set; } = null!;
        public string Tertiary { get; set; } = null!;
        public string TertiaryLighten { get; set; } = null!;
        public string TertiaryDarken { get; set; } = null!;
        public string Info { get; set; } = null!;
        public string InfoLighten { get; set; } = null!;
        public string InfoDarken { get; set; } = null!;
        public string Success { get; set; } = null!;
        public string SuccessLighten { get; set; } = null!;
        public string SuccessDarken { get; set; } = null!;
        public string Warning { get; set; } = null!;
        public string WarningLighten { get; set; } = null!;
        public string WarningDarken { get; set; } = null!;
        public string Error { get; set; } = null!;
        public string ErrorLighten { get; set; } = null!;
        public string ErrorDarken { get; set; } = null!;
        public string Dark { get; set; } = null!;
        public string DarkLighten { get; set; } = null!;
        public string DarkDarken { get; set; } = null!;
        public string AppBarBackground { get; set; } = null!;
        public string DrawerBackground { get; set; } = null!;
        public string DrawerText { get; set; } = null!;
        public string DrawerIcon { get; set; } = null!;
        public string Divider { get; set; } = null!;
    }
}
