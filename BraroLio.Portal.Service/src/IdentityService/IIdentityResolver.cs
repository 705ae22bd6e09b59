namespace BraroLio.Portal.IdentityService;

/// <summary>
/// Gives the identity of the caller of the current request.
/// </summary>
public interface IIdentityResolver
{
    IIdentity Resolve();
}
