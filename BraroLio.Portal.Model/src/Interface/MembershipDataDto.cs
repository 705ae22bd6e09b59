/*
 * Flattens a Membership entity into a DTO. The explicit cast copies the IDs and reads the group
 * and user names through the Group and User navigation properties.
 */
using Common.Extensions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class MembershipDataDto
{
    public int MembershipId { get; set; }
    public int GroupId { get; set; }
    public string GroupName { get; set; } = string.Empty;
    public int UserId { get; set; }
    public string OrgUserName { get; set; } = string.Empty;
    public string OrgUserId { get; set; } = string.Empty;

    /// <summary>
    /// Both v.Group and v.User must be populated; if either is null, reading its name throws a
    /// NullReferenceException.
    /// </summary>
    public static explicit operator MembershipDataDto(Membership v)
    {
        return new MembershipDataDto()
        {
            MembershipId = v.MembershipId,
            GroupId = v.GroupId,
            GroupName = v.Group.GroupName,
            UserId = v.UserId,
            OrgUserName = v.User.OrgUserName,
            OrgUserId = v.User.OrgUserId
        };
    }
}
