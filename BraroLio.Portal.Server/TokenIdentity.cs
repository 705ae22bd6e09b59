using System.Security.Claims;
using BraroLio.Portal.IdentityService;

namespace BraroLio.Portal.Server;

/// <summary>
/// The caller as the bearer token's claims describe it (OIDC standard claim names; the role claim
/// "AlsalioAdmin"/"AlsalioOwner" marks the portal's own admins and owners).
/// </summary>
public class TokenIdentity(ClaimsPrincipal user) : IIdentity
{
    private string? Claim(string type) => user.FindFirst(type)?.Value;

    private bool Flag(string type) => bool.TryParse(Claim(type), out var value) && value;

    public string UniqueUserId => Claim("sub") ?? string.Empty;
    public string Email => Claim("email") ?? string.Empty;
    public bool EmailVerified => Flag("email_verified");
    public string? UserName => Claim("nickname");
    public string? Name => Claim("name");
    public string? GivenName => Claim("given_name");
    public string? FamilyName => Claim("family_name");
    public bool IsAlsalioAdmin => user.HasClaim("role", "AlsalioAdmin");
    public bool IsAlsalioOwner => user.HasClaim("role", "AlsalioOwner");
    public Uri? PictureUrl => Uri.TryCreate(Claim("picture"), UriKind.Absolute, out var uri) ? uri : null;
    public string? Mobile => Claim("phone_number");
    public bool MobileVerified => Flag("phone_number_verified");
    public string? Locale => Claim("locale");
}

/// <summary>
/// Resolves the identity of the current request's signed-in user; null when the request is anonymous.
/// </summary>
public class ClaimsIdentityResolver(IHttpContextAccessor accessor) : IIdentityResolver
{
    public IIdentity Resolve()
    {
        var user = accessor.HttpContext?.User;
        return user?.Identity?.IsAuthenticated == true ? new TokenIdentity(user) : null!;
    }
}
