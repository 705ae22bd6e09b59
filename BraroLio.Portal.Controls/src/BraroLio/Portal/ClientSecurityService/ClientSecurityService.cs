using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.ClientSecurityService;

/// <summary>
/// Client-side view of a user's rights in one organisation, decided from the UserDataDto the
/// server sent: Alsalio admins pass every check, org admins pass where the caller allows them,
/// everyone else by the grants of their groups.
/// </summary>
public class ClientSecurityService
{
    public ClientSecurityInfo GetSecurityInfo(UserDataDto userData)
    {
        return new ClientSecurityInfo(userData);
    }
}

public class ClientSecurityInfo(UserDataDto userData)
{
    public bool IsAlsalioAdmin => userData.IsSystemAdmin;

    /// <summary>
    /// Each resource named in the user's grants with the permission the user holds on it.
    /// </summary>
    public IEnumerable<(string Resource, Permission Permission)> Permissions =>
        Grants.Select(g => g.ResourceName).Distinct().Select(r => (r, GetPermission(r)));

    /// <summary>
    /// True when the user holds every bit of the requested permission on the resource.
    /// </summary>
    public bool ValidateResource(string resource, Permission permission, bool isAllowOrgAdmin)
    {
        if (IsAlsalioAdmin || (isAllowOrgAdmin && userData.IsAdmin))
        {
            return true;
        }
        return GetPermission(resource).HasFlag(permission);
    }

    private IEnumerable<UserDataDto.UserGroupResources> Grants =>
        (userData.Groups ?? new()).SelectMany(g => g.Resources ?? new());

    /// <summary>
    /// As on the server: the parent's permission (resource names are paths, "/org" is the parent
    /// of "/org/payment") less what this level denies, plus what it grants; a non-deny Clear grant
    /// stops inheritance.
    /// </summary>
    private Permission GetPermission(string resource)
    {
        var grants = Grants.Where(g => g.ResourceName == resource).ToList();
        Permission denied = Permission.None;
        Permission granted = Permission.None;
        foreach (var grant in grants)
        {
            if (grant.Deny) denied |= grant.Permission;
            else granted |= grant.Permission;
        }
        Permission parent = Permission.None;
        var cut = resource.LastIndexOf('/');
        if (cut > 0 && !grants.Any(g => g.Clear && !g.Deny))
        {
            parent = GetPermission(resource[..cut]);
        }
        return (parent & ~denied) | granted;
    }
}
