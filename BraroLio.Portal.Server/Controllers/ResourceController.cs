/*
 * Serves the resources one org sees and the grants on each, all under the /org/resource resource
 * with the permission each action passes. Plain resource actions accept either a numeric id or a
 * name in one route segment, and Resource resolves which form was given. Grant actions take only
 * an integer id. Status changes take the resource id from the body rather than the route.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The resources as one org sees them, and their grants (Portal.Client.Service's PortalResource,
/// PortalResourceInstanceService, PortalResourceGrantService): api/org/{org}/Resource/..., on resource
/// "/org/resource". A resource is named by its id or its name.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Resource")]
public class ResourceController : PortalControllerBase
{
    private IResource Resources(string org, Permission permission) => Portal.Create(("/org/resource", permission)).Org[org].Resource;

    /// <summary>
    /// The segment is tried as an integer first. For example, 17 selects the resource with id 17,
    /// while billing, which does not parse, selects it by name. A resource named with digits alone
    /// is therefore never reached by name.
    /// </summary>
    private IResourceInstance Resource(string org, string resource, Permission permission) =>
        int.TryParse(resource, out var id) ? Resources(org, permission)[id] : Resources(org, permission)[resource];

    [HttpGet]
    public Task<QueryResult<ResourceItemDto>> List(string org, [FromQuery] ResourceQueryDto query) => Resources(org, Permission.Read).ListAsync(query);

    [HttpPost]
    public Task<ResourceDataDto> Create(string org, ResourceUpdateDto item) => Resources(org, Permission.Create).CreateAsync(item);

    /// <summary>
    /// The literal status segment outranks {resource} in routing. The target resource comes from
    /// status.ResourceId in the body, and only IsActive is passed on.
    /// </summary>
    [HttpPut("status")]
    public Task UpdateStatus(string org, ResourceStatusDto status) =>
        Resources(org, Permission.Write)[status.ResourceId].UpdateOrgResourceAsync(status.IsActive);

    [HttpGet("{resource}")]
    public Task<ResourceDataDto> Get(string org, string resource) => Resource(org, resource, Permission.Read).DataAsync();

    [HttpPut("{resource}")]
    public Task<ResourceDataDto> Update(string org, string resource, ResourceUpdateDto item) => Resource(org, resource, Permission.Write).UpdateAsync(item);

    [HttpDelete("{resource}")]
    public Task Delete(string org, string resource) => Resource(org, resource, Permission.Delete).DeleteAsync();

    [HttpGet("{resource}/access")]
    public Task<bool> Access(string org, string resource, string userName, string? instanceType, string? instanceName) =>
        Resource(org, resource, Permission.Read).Access(userName, instanceType, instanceName);

    /// <summary>
    /// Grants are reached only through an int id. A name here matches no grant route.
    /// </summary>
    [HttpGet("{resourceId:int}/grants")]
    public Task<QueryResult<GrantItemDto>> Grants(string org, int resourceId, [FromQuery] GrantQueryDto query) =>
        Resources(org, Permission.Read)[resourceId].Grants.ListAsync(query);

    [HttpPost("{resourceId:int}/grants")]
    public Task<GrantDataDto> CreateGrant(string org, int resourceId, GrantUpdateDto item) =>
        Resources(org, Permission.Write)[resourceId].Grants.CreateAsync(item);

    [HttpPost("{resourceId:int}/grants/bulk")]
    public Task CreateGrants(string org, int resourceId, List<GrantUpdateDto> items) =>
        Resources(org, Permission.Write)[resourceId].Grants.CreateBulkAsync(items);

    [HttpDelete("{resourceId:int}/grants/bulk")]
    public Task DeleteGrants(string org, int resourceId, List<int> grantIds) =>
        Resources(org, Permission.Write)[resourceId].Grants.DeleteBulkAsync(grantIds);
}
