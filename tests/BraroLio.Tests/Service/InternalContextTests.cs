/*
 * Checks InternalContext.ValidatePermissions for one user in one group that holds only Read on
 * resource 7, named account. Users and resources are held in FakeCoreRepo lists. ContextFor sets
 * the requested resource and permission pairs and the user's active flag, then puts the login, org
 * and user item on the context.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.Security;
using Common.Exceptions;
using Microsoft.Extensions.Logging.Abstractions;

namespace BraroLio.Tests.Service;

public class InternalContextTests
{
    private static InternalContext ContextFor(List<(string, Permission)> requested, bool userActive = true)
    {
        var resource = new Resource { ResourceId = 7, ResourceName = "account" };
        var group = new Group { GroupId = 3 };
        group.Grants.Add(new Grant { GroupId = 3, ResourceId = 7, Resource = resource, Permission = Permission.Read });
        var user = new User { UserId = 5, OrgId = 1, LoginId = 9, IsActive = userActive };
        user.Memberships.Add(new Membership { UserId = 5, GroupId = 3, Group = group });

        var repo = FakeCoreRepo.Create(
            ("Resources", new FakeSet<Resource>([resource])),
            ("Users", new FakeSet<User>([user])));
        // Dependencies passed as null! are ones these permission checks do not reach; a test that
        // touched one would throw NullReferenceException.
        var context = new InternalContext(null!, null!, NullLogger.Instance, repo, new AlsalioSecurityService(repo),
            null!, requested, null!, null!, null!, null!, new ServiceSettings(), null!, new DateTimeProvider(), null!, null!)
        {
            EntityLogin = new Login { LoginId = 9, Status = LoginStatus.Active },
            EntityOrg = new Org { OrgId = 1, OrgCode = "acme" },
            UserItemDto = new UserItemDto { UserId = 5, OrgId = 1, LoginId = 9, IsActive = userActive }
        };
        return context;
    }

    [Fact]
    public void A_permission_granted_to_the_users_group_passes()
    {
        // The request names Account with a capital A, yet it passes against the resource named
        // account.
        ContextFor([("Account", Permission.Read)]).ValidatePermissions();
    }

    [Fact]
    public void A_permission_the_groups_do_not_grant_is_refused()
    {
        // Read|Write is refused because the group's grant holds Read only.
        Assert.Throws<AlsalioAccessDeniedException>(() => ContextFor([("account", Permission.Read | Permission.Write)]).ValidatePermissions());
    }

    [Fact]
    public void An_inactive_user_is_refused_before_any_resource_is_checked()
    {
        Assert.Throws<AlsalioAccessDeniedException>(() => ContextFor([("no-such-resource", Permission.Read)], userActive: false).ValidatePermissions());
    }
}
