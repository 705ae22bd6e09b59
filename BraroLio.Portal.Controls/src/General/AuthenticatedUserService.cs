/*
 * Exposes a signed-in user's profile by combining the stored login data with the claims principal.
 * Name, Picture and Email each prefer the login-data value and fall back to the matching claim
 * extension method when that value is null, empty or whitespace. Orgs returns a new list built
 * from the login data's org entries on each read.
 */
using System.Security.Claims;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.General
{
    public class AuthenticatedUserService
    {
        public readonly LoginDataDto _loginData;
        public readonly AlsalioPortalService _parent;
        public readonly ClaimsPrincipal _claimsPrincipal;

        public AuthenticatedUserService(AlsalioPortalService parent, ClaimsPrincipal user, LoginDataDto loginData) {
            _parent = parent;
            _claimsPrincipal = user;
            _loginData = loginData;
        }

        /// <summary>
        /// Reads through Invitation with no null check, so the login data must carry an invitation.
        /// </summary>
        public string InvitationLink { get { return _loginData.Invitation.Link; } }

        public string? Name {
            get {
        	    // A Name of "  " counts as missing, so the claim's name is returned instead.
        	    if (!string.IsNullOrWhiteSpace(_loginData.Name)) return _loginData.Name;
                return _claimsPrincipal.Name();
            }
        }

        public string? Picture {
            get {
                if (!string.IsNullOrWhiteSpace(_loginData.PictureUrl)) return _loginData.PictureUrl;
                return _claimsPrincipal.Picture();
            }
        }

        public string? Email {
            get {
        	    if (!string.IsNullOrWhiteSpace(_loginData.Email)) return _loginData.Email;
                return _claimsPrincipal.Email();
            }
        }

        public string? LastOrg { get { return _loginData.LastOrg; } }
        public string? DefaultHome { get { return _loginData.DefaultHome; } }

        public List<string> Orgs {
            get {
                List<string> result = new List<string>();
                _ = _parent.Navigation().Org;
                // Entries with a blank OrgCode are skipped, duplicates are kept, and the source
                // order is preserved.
                foreach(var loginOrg in _loginData.Orgs) {
                    if (!string.IsNullOrWhiteSpace(loginOrg.OrgCode)) result.Add(loginOrg.OrgCode);
                }
                return result;
            }
        }
    }
}
