/*
 * Exposes an org's groups and, under one group, its grants, memberships and users as HTTP routes.
 * Each action gets its collection from Groups, which passes resource "/org/group" with the
 * permission the action needs to Portal.Create and then walks to Org[org].Group; Group narrows
 * that to one group. Creating a group needs Create and deleting one needs Delete. Changing a group
 * or adding to its sub-lists needs Write, and reads need Read.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's groups with their grants, memberships and users (Portal.Client.Service's PortalGroupService,
/// PortalGroupInstanceService, PortalGroupGrantService, PortalGroupMembershipService,
/// PortalGroupUserService): api/org/{org}/Group/..., on resource "/org/group". A group is named by its
/// id or its name.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Group")]
public class GroupController : PortalControllerBase
{
    private IGroup Groups(string org, Permission permission) => Portal.Create(("/org/group", permission)).Org[org].Group;

    /// <summary>
    /// A segment that int.TryParse accepts picks the group by id, and anything else picks it by
    /// name. For example, "42" reads group 42 and "sales" reads the group named sales. A group
    /// whose name is all digits is therefore looked up as an id here.
    /// </summary>
    private IGroupInstance Group(string org, string group, Permission permission) =>
        int.TryParse(group, out var id) ? Groups(org, permission)[id] : Groups(org, permission)[group];

    [HttpGet]
    public Task<QueryResult<GroupItemDto>> List(string org, [FromQuery] GroupQueryDto query) => Groups(org, Permission.Read).ListAsync(query);

    [HttpPost]
    public Task<GroupDataDto> Create(string org, GroupUpdateDto item) => Groups(org, Permission.Create).CreateAsync(item);

    [HttpGet("{group}")]
    public Task<GroupDataDto> Get(string org, string group) => Group(org, group, Permission.Read).DataAsync();

    [HttpPut("{group}")]
    public Task<GroupDataDto> Update(string org, string group, GroupUpdateDto item) => Group(org, group, Permission.Write).UpdateAsync(item);

    [HttpDelete("{group}")]
    public Task Delete(string org, string group) => Group(org, group, Permission.Delete).DeleteAsync();

    /// <summary>
    /// The :int constraint means these sub-list routes match only a numeric id, so a group named in
    /// the path by its name gets no match on them.
    /// </summary>
    [HttpGet("{groupId:int}/grants")]
    public Task<QueryResult<GrantItemDto>> Grants(string org, int groupId, [FromQuery] GrantQueryDto query) =>
        Groups(org, Permission.Read)[groupId].Grants.ListAsync(query);

    [HttpPost("{groupId:int}/grants")]
    public Task<GrantDataDto> CreateGrant(string org, int groupId, GrantUpdateDto item) =>
        Groups(org, Permission.Write)[groupId].Grants.CreateAsync(item);

    [HttpGet("{groupId:int}/memberships")]
    public Task<QueryResult<MembershipItemDto>> Memberships(string org, int groupId, [FromQuery] MembershipQueryDto query) =>
        Groups(org, Permission.Read)[groupId].Memberships.ListAsync(query);

    [HttpPost("{groupId:int}/memberships")]
    public Task<MembershipDataDto> CreateMembership(string org, int groupId, MembershipUpdateDto item) =>
        Groups(org, Permission.Write)[groupId].Memberships.CreateAsync(item);

    [HttpGet("{groupId:int}/users")]
    public Task<QueryResult<UserItemDto>> Users(string org, int groupId, [FromQuery] UserQueryDto query) =>
        Groups(org, Permission.Read)[groupId].Users.ListAsync(query);

    [HttpPost("{groupId:int}/users")]
    public Task<UserDataDto> CreateUser(string org, int groupId, UserUpdateDto item) =>
        Groups(org, Permission.Write)[groupId].Users.CreateAsync(item);
}
