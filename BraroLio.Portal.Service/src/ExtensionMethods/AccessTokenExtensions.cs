/*
 * Returns the value of the first claim whose type equals key, tolerating a null principal; a
 * missing claim throws unless throwException is false or null, which yields an empty string
 * instead.
 */
using System.Security.Claims;
using Common.Exceptions;
using BraroLio.Common.Exceptions.DataServices;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class AccessTokenExtensions
{
    public static string GetClaimValue(this ClaimsPrincipal? user, string key, bool? throwException = true)
    {
        var value = user?.Claims?.FirstOrDefault(x => x.Type == key)?.Value;
            
        if (value is null && throwException is true)
        {
            throw new AlsalioInvalidReferenceException($"Invalid Token: {key}", null);
        }
        value ??= string.Empty;

        return value;
    }
}
