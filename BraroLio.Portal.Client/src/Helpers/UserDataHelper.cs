/*
 * Makes sure the portal service holds login and organization data for the current user, one
 * refresh at a time. EnsureLoginDataAvailable gets the authentication state, then calls LoginAsync
 * before OrgAsync with the service's own OrgCode, and passes force to both.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Helpers
{
    public class UserDataHelper
    {
        private readonly AlsalioPortalService _alsalioPortalService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;
        /// <summary>
        /// Starts with one free slot, so concurrent callers of EnsureLoginDataAvailable wait their
        /// turn.
        /// </summary>
        private readonly SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1, 1);
        
        public UserDataHelper(AlsalioPortalService alsalioPortalService,
            AuthenticationStateProvider authenticationStateProvider)
        {
            _alsalioPortalService = alsalioPortalService;
            _authenticationStateProvider = authenticationStateProvider;
        }

      
        public async Task EnsureLoginDataAvailable(bool force=false)
            {
                await this.SemaphoreSlim.WaitAsync();
                var authenticationState = await _authenticationStateProvider.GetAuthenticationStateAsync();
                try
                {
                  
                   await _alsalioPortalService.LoginAsync(authenticationState.User,force);
                   await _alsalioPortalService.OrgAsync(authenticationState.User, _alsalioPortalService.OrgCode,force);
                    
                }
                finally
                {
                    // Released in finally so that a failing login or org call does not block later
                    // callers.
                    SemaphoreSlim.Release();
                }
            }
            

    }
}
