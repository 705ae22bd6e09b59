using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's group memberships (Portal.Client.Service's PortalMembershipService, MembershipInstance, and the create of
/// PortalUserInstanceMemberships and PortalGroupMembershipService's bulk create): api/org/{org}/Membership/...,
/// on resource "/org/group" as the group pages ask.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Membership")]
public class MembershipController : PortalControllerBase
{
    private IMembership Memberships(string org, Permission permission) => Portal.Create(("/org/group", permission)).Org[org].Membership;

    [HttpGet]
    public Task<QueryResult<MembershipItemDto>> List(string org, [FromQuery] MembershipQueryDto query) =>
        Memberships(org, Permission.Read).ListAsync(query);

    [HttpPost]
    public Task<MembershipDataDto> Create(string org, MembershipUpdateDto item) => Memberships(org, Permission.Write).CreateAsync(item);

    // A user's memberships (Org[org].User[id].Memberships) create the same way: the body names the user.
    [HttpPut]
    public Task<MembershipDataDto> CreateForUser(string org, MembershipUpdateDto item) => Memberships(org, Permission.Write).CreateAsync(item);

    [HttpPost("bulk")]
    public Task CreateBulk(string org, List<MembershipUpdateDto> items) => Memberships(org, Permission.Write).CreateBulkAsync(items);

    [HttpDelete("{id:int}")]
    public Task Delete(string org, int id) => Memberships(org, Permission.Write)[id].DeleteAsync();
}
