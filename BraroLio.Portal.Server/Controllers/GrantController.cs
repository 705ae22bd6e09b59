using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's grants of resources to groups (Portal.Client.Service's PortalGrantsService and PortalGrantInstanceService,
/// which the group and resource pages call to change or take back one grant): api/org/{org}/Grant/...,
/// on resource "/org/group" as the group pages ask.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Grant")]
public class GrantController : PortalControllerBase
{
    private IGrant Grants(string org, Permission permission) => Portal.Create(("/org/group", permission)).Org[org].Grant;

    [HttpGet]
    public Task<QueryResult<GrantItemDto>> List(string org, [FromQuery] GrantQueryDto query) => Grants(org, Permission.Read).ListAsync(query);

    [HttpPost]
    public Task<GrantDataDto> Create(string org, GrantUpdateDto item) => Grants(org, Permission.Write).CreateAsync(item);

    [HttpPost("bulk")]
    public Task CreateBulk(string org, List<GrantUpdateDto> items) => Grants(org, Permission.Write).CreateBulkAsync(items);

    [HttpDelete("bulk")]
    public Task DeleteBulk(string org, List<int> grantIds) => Grants(org, Permission.Write).DeleteBulkAsync(grantIds);

    [HttpPut("{grantId:int}")]
    public Task<GrantDataDto> Update(string org, int grantId, GrantUpdateDto item) => Grants(org, Permission.Write)[grantId].UpdateAsync(item);

    [HttpDelete("{grantId:int}")]
    public Task Delete(string org, int grantId) => Grants(org, Permission.Write)[grantId].DeleteAsync();
}
