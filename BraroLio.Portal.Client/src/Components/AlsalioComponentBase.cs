/*
 * Base component that injects the shared portal services, loads login data before its own base
 * initialization runs, and offers a permission check for derived components. HasPermission needs a
 * parameter and an organization code. It then checks the optional role against the authentication
 * state. Finally it validates the resource and permission against security info built from the
 * organization's user data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components
{
    public class AlsalioComponentBase : ComponentBase
    {
        [Inject]
        public AppNotifier AppNotifier { get; set; }

        [Inject]
        public BraroLio.Portal.ClientSecurityService.ClientSecurityService ClientSecurityService { get; set; }

        [Inject]
        public IService PortalService { get; set; }

        [Inject]
        public AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        public UserDataHelper UserDataHelper { get; set; }

        /// <summary>
        /// Private injected service that supplies the current OrgCode and the organization lookup
        /// used by HasPermission.
        /// </summary>
        [Inject]
        AlsalioPortalService AlsalioPortalService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Login data is only requested when the helper was injected; the false argument is
            // passed through unchanged.
            if (UserDataHelper != null)
                await UserDataHelper.EnsureLoginDataAvailable(false);
            await base.OnInitializedAsync();
        }

        protected async Task<bool> HasPermission(AlsalioPermissionParameter parameter)
        {
            if (parameter == null)
                return false;

            // Without an organization code the org-scoped user data cannot be fetched, so the
            // check denies access.
            if (string.IsNullOrEmpty(AlsalioPortalService.OrgCode))
                return false;


            AuthenticationState authState = await this.AuthenticationStateProvider.GetAuthenticationStateAsync();

            // A null, empty or whitespace role skips the role check, leaving only the resource
            // permission to decide.
            if (!string.IsNullOrWhiteSpace(parameter.Role))
            {
                if (!authState.User.IsInRole(parameter.Role))
                    return false;
            }

            // Loads the organization service for the current user and org code, whose user data
            // feeds the security check below.
            OrgService orgSercice = await AlsalioPortalService.OrgAsync(authState.User, AlsalioPortalService.OrgCode, false);
            var security = ClientSecurityService.GetSecurityInfo(orgSercice.UserDataDto);
            return security.ValidateResource(parameter.Resource, parameter.Permission, true);
        }
    }
}
