using System.Security.Claims;

namespace BraroLio.Portal.Controls.Extensions;

/// <summary>
/// Extension methods to ease reading from the access key claims
/// </summary>
public static class ClaimsPrincipalExtensions
{
    /// <summary>
    /// Name of the person
    /// </summary>
    /// <param name="claimsPrincipal"></param>
    /// <returns></returns>
    public static string Name(this ClaimsPrincipal claimsPrincipal)
    {
        // Every reader returns an empty string instead of null, whether the principal or the claim
        // is missing, so callers can bind the result straight away.
        if (claimsPrincipal == null)
        {
            return string.Empty;
        }

        return claimsPrincipal.Identity?.Name ?? string.Empty;
    }

    /// <summary>
    /// Id of the person
    /// </summary>
    /// <param name="claimsPrincipal"></param>
    /// <returns></returns>
    public static string Id(this ClaimsPrincipal claimsPrincipal)
    {
        if (claimsPrincipal == null)
        {
            return string.Empty;
        }

        // The claim type is compared without case, and only the first "sub" claim is used if there
        // are several.
        var subject = claimsPrincipal.Claims.FirstOrDefault(x => x.Type.Equals("sub", StringComparison.OrdinalIgnoreCase));

        if (subject == null)
        {
            return string.Empty;
        }

        return subject.Value;
    }

    /// <summary>
    /// Email address of the person
    /// </summary>
    /// <param name="claimsPrincipal"></param>
    /// <returns></returns>
    public static string Email(this ClaimsPrincipal claimsPrincipal)
    {
        if (claimsPrincipal == null)
        {
            return string.Empty;
        }

        var email = claimsPrincipal.Claims.FirstOrDefault(x => x.Type.Equals("email", StringComparison.OrdinalIgnoreCase));

        if (email == null)
        {
            return string.Empty;
        }

        return email.Value;
    }

    /// <summary>
    /// Url link to profile picture
    /// </summary>
    /// <param name="claimsPrincipal"></param>
    /// <returns></returns>
    public static string Picture(this ClaimsPrincipal claimsPrincipal)
    {
        if (claimsPrincipal == null)
        {
            return string.Empty;
        }

        var picture = claimsPrincipal.Claims.FirstOrDefault(x => x.Type.Equals("picture", StringComparison.OrdinalIgnoreCase));

        if (picture == null)
        {
            return string.Empty;
        }

        return picture.Value;
    }

    /// <summary>
    /// A null principal or identity counts as not authenticated.
    /// </summary>
    public static bool IsAuthenticated(this ClaimsPrincipal claimsPrincipal)
    {
        return claimsPrincipal?.Identity?.IsAuthenticated ?? false;
    }
}
