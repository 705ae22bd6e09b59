using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components
{
    /// <summary>
    /// Base page for Client (Blazor WASM) all pages in the website
    /// </summary>
    public class AppPageComponentBase : ComponentBase
    {
        /// <summary>
        /// Unlike the other services, this is nullable.
        /// </summary>
        [Inject] protected NavigationManager? NavManager { get; set; }

        /// <summary>
        /// Injected Client Security Service
        /// </summary>
        [Inject]
        protected ClientSecurityService.ClientSecurityService ClientSecurity { get; set; }

        /// <summary>
        /// Injected Snackbar Notification
        /// </summary>
        [Inject]
        protected AppNotifier AppNotifier { get; set; }

        /// <summary>
        /// Cascading MudBlazor Theme
        /// </summary>
        [CascadingParameter]
        protected MudTheme? Theme { get; set; }

        /// <summary>
        /// Cascading Alsalio Org Service Provider
        /// </summary>
        [CascadingParameter]
        public Task<OrgService>? OrgServiceProvider { get; set; }

        /// <summary>
        /// Application State
        /// </summary>
        [CascadingParameter]
        protected AppState AppState { get; set; } = null!;

        /// <summary>
        /// Checks if the user can access the resource
        /// </summary>
        /// <param name="resource">Resource Name</param>
        /// <param name="permission"><see cref="Permission"/></param>
        /// <returns>True or False</returns>
        protected async Task<bool> HasPermission(string resource, Permission permission)
        {
            // Awaiting a null OrgServiceProvider throws, so these checks need the cascading org
            // service to be supplied.
            var orgService = await OrgServiceProvider;
            var securityInfo = ClientSecurity.GetSecurityInfo(orgService.UserDataDto);
            // A null security info is treated as no permission.
            return securityInfo?.ValidateResource(resource, permission, true) ?? false;
        }

        /// <summary>
        /// Checks if the user can access the resource
        /// </summary>
        /// <param name="permissionParameter">Alsalio Permission Parameter</param>
        /// <returns>True or False</returns>
        protected async Task<bool> HasPermission(AlsalioPermissionParameter permissionParameter)
        {
            var orgService = await OrgServiceProvider;
            var securityInfo = ClientSecurity.GetSecurityInfo(orgService.UserDataDto);
            return securityInfo?.ValidateResource(permissionParameter.Resource, permissionParameter.Permission,
                true) ?? false;
        }
    }
}
