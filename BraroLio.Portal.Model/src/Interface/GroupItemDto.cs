/*
 * List-row shape of a group, built either by projecting a Group query or by trimming a
 * GroupDataDto.
 */
using System.Linq.Expressions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;


namespace BraroLio.Portal.Model.Interface;

public class GroupItemDto
{
    public int GroupId { get; set; }
    public string GroupName { get; set; } = string.Empty;
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public List<int> MembershipUserIds { get; set; } = [];
    public string GroupDescription { get; set; } = string.Empty;
    public GroupTypeEnum? GroupType { get; set; }


    /// <summary>
    /// As a query projection, the provider reads Org.OrgCode and the member user IDs within the
    /// query itself; a null Description becomes empty.
    /// </summary>
    public static IQueryable<GroupItemDto> Select(IQueryable<Group> source) => source.Select(v => new GroupItemDto
    {
        GroupId = v.GroupId,
        GroupName = v.GroupName,
        OrgId = v.OrgId,
        OrgCode = v.Org.OrgCode,
        GroupDescription = v.Description ?? string.Empty,
        GroupType = v.GroupTypeId,
        MembershipUserIds = v.Memberships.Select(x => x.UserId).ToList()
    });

    /// <summary>
    /// Copies only the identity, name, description and org fields. MembershipUserIds stays empty
    /// and GroupType stays null, unlike rows built by Select.
    /// </summary>
    public static explicit operator GroupItemDto(GroupDataDto v) => new()
    {
        GroupId = v.GroupId,
        GroupName = v.GroupName,
        GroupDescription = v.Description,
        OrgId = v.OrgId,
        OrgCode = v.OrgCode ?? string.Empty,
    };


}
