/*
 * Builds users from resource grants, turns them into security info and checks ValidateResource: a
 * grant covers only its own resource and permissions, admins pass by their flags, and a grant on a
 * parent path reaches a child path unless a deny or clear grant sits on the child.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using Security = BraroLio.Portal.ClientSecurityService.ClientSecurityService;

namespace BraroLio.Tests.Controls;

public class ClientSecurityServiceTests
{
    /// <summary>
    /// Puts every grant into one group, named Finance, of an otherwise empty user.
    /// </summary>
    private static UserDataDto User(params UserDataDto.UserGroupResources[] grants) => new()
    {
        Groups = [new UserDataDto.UserGroupItem { Name = "Finance", Resources = grants.ToList() }]
    };

    private static UserDataDto.UserGroupResources Grant(string resource, Permission permission, bool deny = false, bool clear = false) =>
        new() { ResourceName = resource, Permission = permission, Deny = deny, Clear = clear };

    [Fact]
    public void A_group_grant_allows_what_it_grants_and_no_more()
    {
        var info = new Security().GetSecurityInfo(User(Grant("/org/payment", Permission.Read)));

        Assert.True(info.ValidateResource("/org/payment", Permission.Read, true));
        // Asking for Read and Write together fails when only Read is granted.
        Assert.False(info.ValidateResource("/org/payment", Permission.Read | Permission.Write, true));
        Assert.False(info.ValidateResource("/org/site", Permission.Read, true));
    }

    [Fact]
    public void Admins_pass_org_admins_only_where_allowed()
    {
        var security = new Security();
        var alsalioAdmin = security.GetSecurityInfo(new UserDataDto { IsSystemAdmin = true });
        var orgAdmin = security.GetSecurityInfo(new UserDataDto { IsAdmin = true });

        Assert.True(alsalioAdmin.IsAlsalioAdmin);
        // The system admin passes even when the last argument is false; the org admin passes only
        // when it is true.
        Assert.True(alsalioAdmin.ValidateResource("/org/group", Permission.All, false));
        Assert.True(orgAdmin.ValidateResource("/org/group", Permission.Write, true));
        Assert.False(orgAdmin.ValidateResource("/org/group", Permission.Write, false));
    }

    /// <summary>
    /// Rows: with no child grant, Write is inherited from Crud on /org; a deny of Write on
    /// /org/payment blocks it; a clear on /org/payment blocks it too, although the clear names only
    /// Read.
    /// </summary>
    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    public void A_parent_grant_is_inherited_unless_denied_or_cleared(bool deny, bool clear, bool expected)
    {
        var grants = new List<UserDataDto.UserGroupResources> { Grant("/org", Permission.Crud) };
        if (deny) grants.Add(Grant("/org/payment", Permission.Write, deny: true));
        if (clear) grants.Add(Grant("/org/payment", Permission.Read, clear: true));
        var info = new Security().GetSecurityInfo(User(grants.ToArray()));

        Assert.Equal(expected, info.ValidateResource("/org/payment", Permission.Write, true));
    }
}
