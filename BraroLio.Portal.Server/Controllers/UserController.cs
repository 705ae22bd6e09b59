/*
 * Serves an org's users and what hangs off each one: activation, active status, account
 * associations, groups and memberships. Every action gets the User service under /org/user with
 * the permission it passes. Creating a user needs Create and deleting one needs Delete; every
 * other change needs Write and every read needs Read. Users are addressed only by int id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Users;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's users, their groups, memberships and accounts (Portal.Client.Service's PortalUser, PortalUserInstance,
/// PortalUserInstanceGroups, PortalUserInstanceMemberships): api/org/{org}/User/..., on resource "/org/user".
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/User")]
public class UserController : PortalControllerBase
{
    /// <summary>
    /// This is called anew per action, so each request's permission matches the verb it serves.
    /// </summary>
    private IUser Users(string org, Permission permission) => Portal.Create(("/org/user", permission)).Org[org].User;

    [HttpPost]
    public Task<UserDataDto> Create(string org, UserUpdateDto item) => Users(org, Permission.Create).CreateAsync(item);

    [HttpGet]
    public Task<QueryResult<UserItemDto>> List(string org, [FromQuery] UserQueryDto query) => Users(org, Permission.Read).ListAsync(query);

    [HttpGet("{userId:int}")]
    public Task<UserDataDto> Get(string org, int userId) => Users(org, Permission.Read)[userId].DataAsync();

    [HttpPut("{userId:int}")]
    public Task<UserDataDto> Update(string org, int userId, UserUpdateDto item) => Users(org, Permission.Write)[userId].UpdateAsync(item);

    [HttpDelete("{userId:int}")]
    public Task Delete(string org, int userId) => Users(org, Permission.Delete)[userId].DeleteAsync();

    /// <summary>
    /// Activate and DeActivate both return login data rather than the user's data.
    /// </summary>
    [HttpPost("{userId:int}/Activate")]
    public Task<LoginDataDto> Activate(string org, int userId) => Users(org, Permission.Write)[userId].ActivateAsync();

    [HttpPost("{userId:int}/DeActivate")]
    public Task<LoginDataDto> DeActivate(string org, int userId) => Users(org, Permission.Write)[userId].DeActivateAsync();

    /// <summary>
    /// Only IsActive is read from the command. It is a separate route from Activate and DeActivate
    /// and returns the user's data instead.
    /// </summary>
    [HttpPut("{userId:int}/updateActiveStatus")]
    public Task<UserDataDto> UpdateActiveStatus(string org, int userId, UpdateActiveStatusCommand command) =>
        Users(org, Permission.Write)[userId].UpdateActiveStatusAsync(command.IsActive);

    /// <summary>
    /// This posts the association records for one user and needs Write. It returns no body.
    /// </summary>
    [HttpPost("{userId:int}/associate")]
    public Task CreateUserAccounts(string org, int userId, UserAssociateRecordsDto item) =>
        Users(org, Permission.Write)[userId].CreateUserAccountsAsync(item);

    /// <summary>
    /// Both child lists, groups and memberships, are read-only here and take their own query types.
    /// </summary>
    [HttpGet("{userId:int}/groups")]
    public Task<QueryResult<GroupItemDto>> Groups(string org, int userId, [FromQuery] GroupQueryDto query) =>
        Users(org, Permission.Read)[userId].Groups.ListAsync(query);

    [HttpGet("{userId:int}/memberships")]
    public Task<QueryResult<MembershipItemDto>> Memberships(string org, int userId, [FromQuery] MembershipQueryDto query) =>
        Users(org, Permission.Read)[userId].Memberships.ListAsync(query);
}
