/*
 * Projects memberships into list items. The group name is repeated in the nested MembershipGroup,
 * which also carries the organisation's ID and code.
 */
using System.Linq;
using System.Linq.Expressions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class MembershipItemDto
{
    public int MembershipId { get; set; }

    public int GroupId { get; set; }

    public string GroupName { get; set; } = string.Empty;

    public int UserId { get; set; }

    public string OrgUserName { get; set; } = string.Empty;

    public string OrgUserId { get; set; } = string.Empty;

    public MembershipGroup Group { get; set; }

    /// <summary>
    /// Returns a projected IQueryable, so nothing executes until the result is enumerated. Because
    /// the lambda is an expression, the query provider resolves the Group, User and Org
    /// navigations.
    /// </summary>
    public static IQueryable<MembershipItemDto> Select(IQueryable<Membership> source)
    {
        return source.Select(v=> new MembershipItemDto
        {
            MembershipId = v.MembershipId,
            GroupId = v.GroupId,
            GroupName = v.Group.GroupName,
            UserId = v.UserId,
            OrgUserName = v.User.OrgUserName,
            OrgUserId = v.User.OrgUserId,
            Group = new MembershipGroup
            {
                GroupId = v.Group.GroupId,
                GroupName = v.Group.GroupName,
                OrgCode = v.Org.OrgCode,
                OrgId = v.Org.OrgId
            }
        });
    }
}

/// <summary>
/// This is a struct, so Group on an item is never null; it defaults to zero IDs and null names.
/// </summary>
public struct MembershipGroup
{
    public int GroupId { get; set; }

    public string? GroupName { get; set; }

    public int OrgId { get; set; }

    public string? OrgCode { get; set; }
}
