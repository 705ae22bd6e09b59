using FluentValidation;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using System.Linq.Dynamic.Core;
using System.Text.Json;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// Resource Service
/// </summary>
internal class ResourceService :
    IResource,
    IEntity<IResourceInstance, ResourceDataDto, ResourceUpdateDto, ResourceQueryDto, ResourceItemDto>
{
    private readonly InternalContext _internalContext;
    private IQueryable<Model.Entities.Resource> _resourceList;
    
    
    internal ResourceService(InternalContext internalContext)
    {
        _internalContext = internalContext;

        // Admins see every resource whose name lacks "/core", whatever their groups. Other users
        // see only resources granted to one of their groups within the current org.
        if (internalContext.UserItemDto.IsAdmin || internalContext.EntityLogin.IsAlsalioAdmin)
            //merge with group based to make a list
            _resourceList = _internalContext
                .CoreRepo.Resources.Items
                .Where(r => !r.ResourceName.Contains("/core"))
                .AsNoTracking();
        else
            //merge with org/user based
            //get a list of group ids from user's membership
        {
            // ToList runs the membership query once, so the grant query gets the group ids as a
            // fixed list. A user with no memberships matches no grants and gets an empty resource
            // list.
            var groupIds = internalContext.CoreRepo.Memberships.Items
                .Where(n => n.UserId == _internalContext.UserItemDto.UserId)
                .Select(n => n.GroupId).ToList();
            //get a list of res names via group and org grant
            var resourceIds = _internalContext.CoreRepo.Grants.Items.AsNoTracking()
                .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && groupIds.Contains(x.GroupId))
                .Select(x => x.ResourceId);
            //get a list of resources
            _resourceList = _internalContext.CoreRepo.Resources.Items.AsNoTracking()
                .Where(r => resourceIds.Contains(r.ResourceId));
        }
    }


    /// <summary>
    /// Indexer with resource name
    /// </summary>
    /// <param name="name"></param>
    public IResourceInstance this[string name] => new ResourceInstanceService(name, _internalContext);


    /// <summary>
    /// Indexer with resourceId
    /// </summary>
    /// <param name="id"></param>
    public IResourceInstance this[int id] => new ResourceInstanceService(id, _internalContext);


    /// <summary>
    /// Create Resource and return Resource Data
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public async Task<ResourceDataDto> CreateAsync(ResourceUpdateDto item)
    {
        // Permissions are checked before validation, so a caller without access gets the
        // permission failure rather than validation errors.
        _internalContext.ValidatePermissions();
        //validate
        await new ResourceUpdateDtoValidator().ValidateAndThrowAsync(item);
        //Create the resource
        Resource entity = new ();
        //apply request dto
        item.ApplyTo(entity, _internalContext.CoreRepo.Resources.Items);
        //save
        _internalContext.CoreRepo.Resources.Add(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // The entity is read back through the id indexer after saving, because ResourceId is only
        // known once the database has assigned it.
        return await this[entity.ResourceId].DataAsync();
    }

    /// <summary>
    /// Get Resource Meta Data
    /// </summary>
    /// <returns></returns>
    public MetaData Info() => new ()
    {
        EntityName = "Resource",
        FileFormats = ["csv"]
    };

    /// <summary>
    /// List Resources
    /// </summary>
    /// <param name="queryRequest"></param>
    /// <returns></returns>
    public async Task<QueryResult<ResourceItemDto>> ListAsync(ResourceQueryDto? queryRequest)
    {
        // A null request is treated as all defaults, so no filters apply and default paging is
        // used.
        queryRequest ??= new ResourceQueryDto();
        var queryResult = new QueryResult<ResourceItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };
        //check permissions
        if (!(_internalContext.UserItemDto.IsActive && _internalContext.EntityLogin.Status == Model.Entities.LoginStatus.Active))
            throw new global::Common.Exceptions.AlsalioAccessDeniedException();
        //validate string based queryRequest 
        if (queryRequest.IsDownLoad())
            new ResourceDownLoadQueryValidator().ValidateAndThrow(queryRequest);
        else
            new ResourceQueryRequestValidator().ValidateAndThrow(queryRequest);
        //streamline the query
        //get all the resource with org item info
        var sourceWithOrgData = _resourceList
            .Include(n => n.OrgResources)
            .Select(n => new ResourceItemDto
            {
                ResourceId = n.ResourceId,
                ResourceName = n.ResourceName,
                ParentResourceId = n.ParentResourceId,
                ParentResourceName = n.ParentResource != null ? n.ParentResource.ResourceName : string.Empty,
                IsActive = n.OrgResources.FirstOrDefault(m => m.OrgId == _internalContext.EntityOrg.OrgId) != null &&
                           n.OrgResources.FirstOrDefault(m => m.OrgId == _internalContext.EntityOrg.OrgId)!.IsActive,
            });
        //filter out the inactive one for normal user
        if (!_internalContext.EntityLogin.IsAlsalioAdmin)
            sourceWithOrgData = sourceWithOrgData.Where(n => n.IsActive);


        //apply query against the source
        var filtered = ApplyFilter(sourceWithOrgData, queryRequest);
        //count
        if (!queryRequest.NoCount)
        {
            // The count runs on the filtered query before sorting and paging. TotalCount is
            // therefore all matching rows, not just the rows on this page.
            if (filtered is IAsyncEnumerable<ResourceItemDto>)
                queryResult.TotalCount = await filtered.CountAsync();
            else
                queryResult.TotalCount = filtered.Count();
        }

        // CountOnly returns with no Items. If NoCount is also set, the result carries neither a
        // count nor items.
        if (queryRequest.CountOnly)
        {
            return queryResult;
        }
        //sort
        IOrderedQueryable<ResourceItemDto>? sorted = null;
        // Without an explicit order, sorting by name keeps Skip/Take pages in a repeatable order.
        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            sorted = filtered.OrderBy(x => x.ResourceName);
        }
        else
        {
            // OrderBy is a System.Linq.Dynamic.Core string parsed at run time, so an unknown
            // member name throws here. The validators above run first.
            sorted = filtered.OrderBy(queryRequest.OrderBy);
        }
        //fetch data
        var dataSource = sorted
            .Skip(queryResult.Skip())
            .Take(queryResult.Take());
        if (queryResult is IAsyncEnumerable<ResourceItemDto>) {
            queryResult.Items = await dataSource.ToListAsync();

        } else {
            var dataList = dataSource.ToList();
            queryResult.Items = new List<ResourceItemDto>(dataList.Count);
            queryResult.Items.AddRange(dataList);
        }
        return queryResult;
    }

    /// <summary>
    /// List Resources with default query
    /// </summary>
    /// <returns></returns>
    public Task<QueryResult<ResourceItemDto>> ListAsync() => ListAsync(new ResourceQueryDto());


    /// <summary>
    /// Process Download
    /// </summary>
    /// <param name="fileRequestItem"></param>
    /// <param name="internalContext"></param>
    /// <returns></returns>
    internal static async Task<List<ResourceItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
    {
        var service = new ResourceService(internalContext);
        // A missing or blank parameter string falls back to a default query, as does JSON that
        // deserializes to null, such as "null".
        var json = fileRequestItem.FileRequestParametersJson ?? string.Empty;
        //deserialize
        var queryRequest = !string.IsNullOrWhiteSpace(json) ? JsonSerializer.Deserialize<ResourceQueryDto>(json) ?? new ResourceQueryDto() : new ResourceQueryDto();
        // SetDownload makes ListAsync use the download validator instead of the normal query
        // validator.
        queryRequest.SetDownload();
        return (await service.ListAsync(queryRequest)).Items;
    }

    /// <summary>
    /// Apply Filter
    /// </summary>
    /// <param name="source"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    internal static IQueryable<ResourceItemDto> ApplyFilter(IQueryable<ResourceItemDto> source, ResourceQueryDto query)
    {
        // Each filter applies only when its field is set. Filters combine with AND, so every added
        // condition narrows the result.
        var request = source;
        //per feature filter
        if (query.ResourceName != null)
        {
            request = request.Where(x => query.ResourceName == x.ResourceName);
        }
        //per feature filter
        if (query.ResourceName != null)
        {
            request = request.Where(x => query.ResourceName == x.ResourceName);
        }
        //per feature filter
        if (query.ParentResourceId.HasValue)
        {
            // This compares against ParentResourceId only when a value is given. A null parameter
            // does not filter for top-level resources.
            request = request.Where(x => query.ParentResourceId.Value == x.ParentResourceId);
        }
        //per feature filter
        if (query.ResourceIdList != null)
        {
            // A null list skips this filter. An empty list matches no resources.
            request = request.Where(x => query.ResourceIdList.Contains(x.ResourceId));
        }
        //generic filter
        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            //query request search
            request = request.Where(x => x.ResourceName.Contains(query.Search));
        }
        //where
        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // Where is a dynamic LINQ expression over ResourceItemDto members, such as IsActive or
            // ParentResourceName, not over the entity.
            request = request.Where(query.Where);
        }

        return request;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ResourceQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ResourceQueryDto query, string? format) => throw new NotImplementedException();
}
