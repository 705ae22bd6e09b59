namespace BraroLio.Portal.IdentityService;

/// <summary>
/// The signed-in caller as the identity provider describes it; the host fills it from the
/// user's claims. UniqueUserId is matched against Login.UserIdentifier.
/// </summary>
public interface IIdentity
{
    string UniqueUserId { get; }
    string Email { get; }
    bool EmailVerified { get; }
    string? UserName { get; }
    string? Name { get; }
    string? GivenName { get; }
    string? FamilyName { get; }
    bool IsAlsalioAdmin { get; }
    bool IsAlsalioOwner { get; }
    Uri? PictureUrl { get; }
    string? Mobile { get; }
    bool MobileVerified { get; }
    string? Locale { get; }
}
