using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Orgs, one org's data and settings, and the signed-in user in one org (Portal.Client.Service's PortalOrg, PortalOrgInstance,
/// PortalOrgSettingService and PortalUserMeInstance): api/org/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org")]
public class OrgController : PortalControllerBase
{
    [HttpGet]
    [AllowAnonymous]
    public Task<QueryResult<OrgItemDto>> List([FromQuery] OrgQueryDto query) => Portal.Create().Org.ListAsync(query);

    [HttpGet("{org}/me")]
    public Task<UserDataDto> Me(string org) => Portal.Create().Org[org].Me.DataAsync();

    [HttpPut("{org}/me")]
    public Task<UserDataDto> UpdateMe(string org, UserUpdateDto item) => Portal.Create().Org[org].Me.UpdateAsync(item);

    [HttpPost("{org}/me/CreateAvatar")]
    [Produces("application/json")] // the client reads the address as a JSON string, not as text
    public Task<string> CreateAvatar(string org, [FromBody] string encodedByteArray) =>
        Portal.Create().Org[org].Me.CreateAvatar(encodedByteArray);

    [HttpGet("{org}/me/groups")]
    public Task<QueryResult<GroupItemDto>> MyGroups(string org, [FromQuery] GroupQueryDto query) =>
        Portal.Create().Org[org].Me.Groups.ListAsync(query);

    [HttpGet("{org}/me/memberships")]
    public Task<QueryResult<MembershipItemDto>> MyMemberships(string org, [FromQuery] MembershipQueryDto query) =>
        Portal.Create().Org[org].Me.Memberships.MyMembershipListAsync(query);

    [HttpPost]
    public Task<OrgDataDto> Create(OrgUpdateDto item) => Portal.Create(("/core/org", Permission.Create)).Org.CreateAsync(item);

    [HttpGet("download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] OrgQueryDto query, string? format) =>
        Portal.Create(("/core/org", Permission.Read)).Org.DownLoadAsync(query, format);

    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Org.Info();

    [HttpGet("{org}")]
    public Task<OrgDataDto> Data(string org) => Portal.Create(("/core/org", Permission.Read)).Org[org].DataAsync();

    [HttpPut("{org}")]
    public Task<OrgDataDto> Update(string org, OrgUpdateDto item) => Portal.Create(("/core/org", Permission.Write)).Org[org].UpdateAsync(item);

    /// <summary>
    /// The settings hold connection strings: only the portal's admins (the org screens' role) list them.
    /// </summary>
    [HttpGet("{org}/OrgSetting")]
    [Authorize(Roles = "AlsalioAdmin")]
    public Task<QueryResult<OrgSettingItemDto>> Settings(string org, [FromQuery] OrgSettingQueryDto query) =>
        Portal.Create().Org[org].OrgSetting.ListAsync(query);
}
