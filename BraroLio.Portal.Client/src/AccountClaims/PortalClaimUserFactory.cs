/*
 * Builds the signed-in user's ClaimsPrincipal from the remote account, and splits claims whose
 * JSON value is an array into one claim per element. CreateUserAsync lets the base factory build
 * the principal first. It then changes that principal's identity in place, and only when the
 * identity and the account are both present.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;
using System.Security.Claims;
using System.Text.Json;

namespace BraroLio.Portal.Client.AccountClaims
{
    public class PortalClaimUserFactory : AccountClaimsPrincipalFactory<RemoteUserAccount>
    {
        public PortalClaimUserFactory(IAccessTokenProviderAccessor accessor) : base(accessor)
        {
        }

        public async override ValueTask<ClaimsPrincipal> CreateUserAsync(RemoteUserAccount account, RemoteAuthenticationUserOptions options)
        {
            // The base factory may return a principal with no identity, for example when no user
            // is signed in, so the mapping step is skipped.
            var user = await base.CreateUserAsync(account, options);
            if (user.Identity == null)
            {
                return user;
            }

            var claimsIdentity = (ClaimsIdentity)user.Identity;
            if (claimsIdentity == null)
            {
                return user;
            }

            if (account != null)
            {
                MapArrayClaimsToMultipleSeparateClaims(account, claimsIdentity);
            }

            return user;
        }

        private void MapArrayClaimsToMultipleSeparateClaims(RemoteUserAccount account, ClaimsIdentity claimsIdentity)
        {
            foreach (var prop in account.AdditionalProperties)
            {
                var value = prop.Value;
                if (value != null &&
                    (value is JsonElement element) &&
                    element.ValueKind == JsonValueKind.Array)
                {
                    // Removes the first claim already stored under this key before adding one
                    // claim for each element.
                    claimsIdentity.RemoveClaim(claimsIdentity.FindFirst(prop.Key));

                    // For example, "role": ["a","b"] yields two "role" claims, "a" and "b". The
                    // query is lazy and only runs when AddClaims enumerates it.
                    var claims = element.EnumerateArray()
                        .Select(x => new Claim(prop.Key, x.ToString()));

                    claimsIdentity.AddClaims(claims);
                }
            }
        }
    }
}
