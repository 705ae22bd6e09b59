/*
 * Reads per-request user, organisation and entity values, returning an empty string when the
 * context is null or a value is missing or not a string.
 */
using Microsoft.AspNetCore.Http;

namespace Common.Extensions;

public static class PortalHttpContextExtensions
{
    public static string GetUserId(this HttpContext httpContext)
    {
        return httpContext?.Items["UserName"] as string ?? string.Empty;
    }

    public static string GetUserIdentifier(this HttpContext httpContext)
    {
        // Reads the user_id claim of the authenticated user instead of Items.
        return httpContext?.User.Claims?.FirstOrDefault(x => x.Type == "user_id")?.Value ?? string.Empty;
    }

    public static string GetEntityName(this HttpContext httpContext)
    {
        return httpContext?.Items["Entity"] as string ?? string.Empty;
    }

    public static string GetOrg(this HttpContext httpContext)
    {
        return httpContext?.Items["Org"] as string ?? string.Empty;
    }
}
