/*
 * Returns the "sub" claim value of an authentication state, or an empty string for a null state,
 * an unauthenticated user or a missing claim.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Primitives;
using System;
using BraroLio.Common;
using System.Net.Http;
using System.Linq;

namespace BraroLio.Portal.Client.Extensions
{
    public static class AuthenticationStateExtensions
    {
        public static string UserUniqueIdentifier(this AuthenticationState authState)
        {
            if (authState == null)
            {
                return string.Empty;
            }

            // A null Identity compares as null, not false, so the claims are still searched.
            if (authState.User.Identity?.IsAuthenticated == false)
            {
                return string.Empty;
            }
 
            var uidClaim = authState.User.Claims.FirstOrDefault(x => x.Type.Equals("sub", StringComparison.OrdinalIgnoreCase));
            return (uidClaim == null) ? string.Empty : uidClaim.Value;
        }
    }
}
