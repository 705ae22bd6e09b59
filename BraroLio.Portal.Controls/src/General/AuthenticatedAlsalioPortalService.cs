/*
 * Binds one ClaimsPrincipal to an AlsalioPortalService, so callers can reach the user, navigation,
 * cache, configuration, API and org services without passing the principal each time. Every member
 * forwards to the parent, and the user and org lookups pass false as their final argument.
 */
using System.Security.Claims;

namespace BraroLio.Portal.Controls.General
{
    public class AuthenticatedAlsalioPortalService
    {
        private readonly ClaimsPrincipal _claimPrinciple;
        private readonly AlsalioPortalService _parent;

        public AuthenticatedAlsalioPortalService(AlsalioPortalService parent, ClaimsPrincipal claimsPrincipal) {
            _parent = parent;
            _claimPrinciple = claimsPrincipal;
        }

        /// <summary>
        /// Blocks on LoginAsync through Result and calls it again on every read, so each access
        /// builds a new AuthenticatedUserService.
        /// </summary>
        public AuthenticatedUserService User { get { return _parent.LoginAsync(_claimPrinciple, false).Result; } }
        public NavigationServices Navigation { get { return _parent.Navigation(); } }
        public MemoryCacheApi MemoryCacheApi { get { return _parent.MemoryCacheApi; } }
        public Configuration Configuration { get { return _parent.Configuration; } }
        public BraroLio.Portal.Model.Interface.IService Api { get { return _parent.Api; } }
        public async Task<OrgService> OrgAsync(string org) { return await _parent.OrgAsync(_claimPrinciple, org, false); }
        /// <summary>
        /// Uses the parent's current OrgCode as the org for this principal.
        /// </summary>
        public async Task<OrgService> OrgAsync() { return await _parent.OrgAsync(_claimPrinciple, _parent.OrgCode, false); }

    }
}
