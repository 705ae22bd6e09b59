/*
 * Builds the full detail view of a group from a Group entity. It flattens the group's
 * organisation, each membership's user and login, and each grant's resource into plain lists.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class GroupDataDto
{
    public int GroupId { get; set; }
    public string GroupName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string OrgName { get; set; } = string.Empty;
    public GroupTypeEnum? GroupType { get; set; }
    public List<GroupMembership> Memberships { get; set; } = [];
    public List<GroupGrants> Grants { get; set; } = [];
    /// <summary>
    /// Navigation properties are read without null checks. Org, every membership's User and
    /// User.Login, and every grant's Resource must be loaded first, or the cast throws a
    /// NullReferenceException. Only Description falls back to an empty string when null. The
    /// collection expressions copy the results into new lists.
    /// </summary>
    public static explicit operator GroupDataDto(Group v) => new(){
        GroupId = v.GroupId,
        GroupName = v.GroupName,
        Description = v.Description ?? string.Empty,
        OrgId = v.OrgId,
        OrgName = v.Org.OrgName,
        OrgCode = v.Org.OrgCode,
        GroupType = v.GroupTypeId,
        Memberships = [.. v.Memberships.Select(x => new GroupMembership
        {
            MembershipId = x.MembershipId,
            UserId = x.UserId,
            OrgUserId = x.User.OrgUserId,
            OrgUserName = x.User.OrgUserName,
            LoginName = x.User.Login.Name,
            Email = x.User.Login.Email,
            LoginId = x.User.LoginId,

        })],
        Grants = [.. v.Grants.Select(x => new GroupGrants
        {
            GrantId = x.GrantId,
            ResourceId = x.ResourceId,
            ResourceName = x.Resource.ResourceName,
            Permission = x.Permission,
            Clear = x.Clear,
            Deny = x.Deny,
        })],
    };



}
