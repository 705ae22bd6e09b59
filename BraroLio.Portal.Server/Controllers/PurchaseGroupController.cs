/*
 * Serves an org's purchase groups and the users in them. Group actions go through the
 * PurchaseGroup service and user actions through PurchaseGroupUsers, both fetched under the one
 * purchase-groups resource with the permission each action passes. Get, Update and Delete come in
 * pairs, one taking an int id and one a string name, and routing decides which pair member runs.
 * Every action returns the service's task unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Purchase groups and their users (Portal.Client.Service's PortalPurchaseGroupService, PortalPurchaseGroupInstanceService and
/// PortalPurchaseGroupUserService, whose base routes are the group routes): api/org/{org}/PurchaseGroup,
/// under the purchase groups page's resource. A group is named by id or, failing that, by name.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/PurchaseGroup")]
public class PurchaseGroupController : PortalControllerBase
{
    private const string Resource = "/org/pp/purchase_groups";

    /// <summary>
    /// This is called anew by each action, so the permission is fixed per action rather than per
    /// controller.
    /// </summary>
    private IPurchaseGroup Groups(string org, Permission permission) =>
        Portal.Create((Resource, permission)).Org[org].PurchaseGroup;

    /// <summary>
    /// The users service is a sibling of the group service under the org, not a child of one group.
    /// Callers therefore pass the group id to its methods.
    /// </summary>
    private IPurchaseGroupUser Users(string org, Permission permission) =>
        Portal.Create((Resource, permission)).Org[org].PurchaseGroupUsers;

    [HttpGet]
    public Task<QueryResult<PurchaseGroupItemDto>> List(string org, [FromQuery] PurchaseGroupQueryDto query) =>
        Groups(org, Permission.Read).ListAsync(query);

    [HttpPost]
    public Task<PurchaseGroupDataDto> Create(string org, PurchaseGroupCreateDto item) =>
        Groups(org, Permission.Create).CreateAsync(item);

    /// <summary>
    /// ASP.NET Core ranks a constrained {id:int} above an unconstrained {name}. A segment such as
    /// 42 reaches the id overload, while sales reaches the name overload, and a group whose name is
    /// all digits can only be reached by its id.
    /// </summary>
    [HttpGet("{id:int}")]
    public Task<PurchaseGroupDataDto> Get(string org, int id) => Groups(org, Permission.Read)[id].DataAsync();

    [HttpGet("{name}")]
    public Task<PurchaseGroupDataDto> Get(string org, string name) => Groups(org, Permission.Read)[name].DataAsync();

    [HttpPut("{id:int}")]
    public Task<PurchaseGroupDataDto> Update(string org, int id, PurchaseGroupUpdateDto item) =>
        Groups(org, Permission.Write)[id].UpdateAsync(item);

    [HttpPut("{name}")]
    public Task<PurchaseGroupDataDto> Update(string org, string name, PurchaseGroupUpdateDto item) =>
        Groups(org, Permission.Write)[name].UpdateAsync(item);

    [HttpDelete("{id:int}")]
    public Task Delete(string org, int id) => Groups(org, Permission.Delete)[id].DeleteAsync();

    [HttpDelete("{name}")]
    public Task Delete(string org, string name) => Groups(org, Permission.Delete)[name].DeleteAsync();

    /// <summary>
    /// The route carries no group id. The whole list goes to CreateBulkAsync in one call, and the
    /// call needs only Write.
    /// </summary>
    [HttpPost("users")]
    public Task AddUsers(string org, List<PurchaseGroupUserDataDto> users) =>
        Users(org, Permission.Write).CreateBulkAsync(users);

    [HttpGet("{id:int}/users")]
    public Task<QueryResult<UserItemDto>> ListUsers(string org, int id, [FromQuery] UserQueryDto query) =>
        Users(org, Permission.Read).GetUsersAsync(id, query);

    /// <summary>
    /// Removing a user from a group needs Write, not Delete. Deleting the group itself needs
    /// Delete.
    /// </summary>
    [HttpDelete("{id:int}/users/{userId:int}")]
    public Task DeleteUser(string org, int id, int userId) => Users(org, Permission.Write).DeleteUser(id, userId);
}
