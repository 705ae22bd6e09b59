using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using System.Linq;
using System.Threading.Tasks;
using BlazorDownloadFile;
using Microsoft.IdentityModel.Tokens;
using System.Text.Json;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Components
{
    /// <summary>
    /// Base page for Client (Blazor WASM) all pages with the menu in the website
    /// </summary>
    public class MenuPageComponentBase : AppPageComponentBase
    {
        /// <summary>
        /// Injected Portal Service
        /// </summary>
        [Inject]
        protected BraroLio.Portal.Model.Interface.IService PortalService { get; set; }

        /// <summary>
        /// Filled from the AuthState cascading parameter during initialisation; it is null before
        /// OnInitializedAsync runs.
        /// </summary>
        protected AuthenticationState AuthenticationState { get; set; }

        /// <summary>
        /// Authentication State
        /// </summary>
        [CascadingParameter]
        public required Task<AuthenticationState> AuthState { get; set; }

        /// <summary>
        /// Injected FileDownload Service
        /// </summary>
        [Inject]
        protected IBlazorDownloadFileService BlazorDownloadFileService { get; set; }

        /// <summary>
        /// Injected Client Security Service
        /// </summary>
        [Inject]
        private ClientSecurityService.ClientSecurityService ClientSecurityService { get; set; }

        /// <summary>
        /// Private and injected separately from the base, so derived pages cannot use this helper
        /// directly.
        /// </summary>
        [Inject]
        private UserDataHelper UserDataHelper { get; set; }
        
        /// <summary>
        /// Injected Alsalio Portal Service
        /// </summary>
        [Inject]
        protected AlsalioPortalService AlsalioPortalService { get; set; } = null!;

        /// <summary>
        /// Login data is loaded first, then the organisation data for the current org code, and
        /// only after that the base initialisation runs.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (UserDataHelper != null)
            {
                // Skipped when no helper is injected.
                await UserDataHelper.EnsureLoginDataAvailable(false);
            }
            // Get or initialize the authentication state
            AuthenticationState = await AuthState;
            
            var loginService = await AlsalioPortalService.LoginAsync(AuthenticationState.User, false);
            LoginData = loginService._loginData; 

            var newOrgCode = AlsalioPortalService.OrgCode;
            var orgService = await AlsalioPortalService.OrgAsync(AuthenticationState.User, newOrgCode, false);
            // Keeps the organisation-specific user data for derived pages.
            OrgUserData = orgService.UserDataDto;
            await base.OnInitializedAsync();
        }

        protected BraroLio.Portal.Model.Interface.LoginDataDto LoginData;
        protected BraroLio.Portal.Model.Interface.UserDataDto OrgUserData;

        /// <summary>
        /// Checks if the user belongs to the org
        /// </summary>
        /// <returns>True or False</returns>
        public async Task<bool> IsValidAccess()
        {
            // Awaiting a null OrgServiceProvider throws, so this needs the cascading org service.
            var orgService = await OrgServiceProvider;

            // Access needs an active user whose org list contains the notifier's current org code;
            // a null org list denies access.
            return (orgService.UserDataDto.Status == LoginStatus.Active) &&
                   (orgService.UserDataDto.Orgs?.Any(o => o.OrgCode == AppNotifier?.CurrentOrgCode) ?? false);
        }
        
        /// <summary>
        /// Org Code in Parameter
        /// </summary>
        [Parameter()]
        public string OrgCode { get; set; } = string.Empty;
    }
}
