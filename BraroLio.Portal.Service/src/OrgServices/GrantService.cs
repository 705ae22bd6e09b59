/*
 * Manages the grants of the current organization, each of which links a group to a resource.
 * GrantService builds one base query over the organization's grants: administrators see all of
 * them, while other users see only grants for groups they belong to. Listing, bulk deletion and
 * creation all work through that query and the shared repository in InternalContext.
 * GrantInstanceService resolves a single grant by id using the same scoping and loads its group,
 * resource and organization for reading, updating and deleting. Changes are staged in CoreRepo and
 * written by one SaveChangesAsync per operation.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices;


public class GrantService : Model.Interface.IGrant, IEntity<IGrantInstance, GrantDataDto, GrantUpdateDto, GrantQueryDto, GrantItemDto>
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Grant> _grantList;

    /// <summary>
    /// The caller's predicate is applied after the scoping filter, so it can only narrow the
    /// visible grants. For a non-admin user, the group ids are loaded with ToList when the service
    /// is built, so later membership changes are not seen by this instance.
    /// </summary>
    internal GrantService(InternalContext internalContext, System.Linq.Expressions.Expression<Func<Grant, bool>> predicate)
    {
        _internalContext = internalContext;
        if (internalContext.UserItemDto.IsAdmin)
        {
            _grantList = _internalContext.CoreRepo.Grants.Items.AsNoTracking().Where(x => x.OrgId == _internalContext.EntityOrg.OrgId).Where(predicate);
        }
        else
        {
            var groupIds = internalContext.CoreRepo.Memberships.Items
                .Where(n => n.UserId == _internalContext.UserItemDto.UserId)
                .Select(n => n.GroupId).ToList();
            _grantList = _internalContext.CoreRepo.Grants.Items.AsNoTracking().Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && groupIds.Contains(x.GroupId));
            _grantList = _grantList.Where(predicate);
        }
    }

    /// <summary>
    /// The predicate x =&gt; true adds no condition beyond the admin or membership scoping.
    /// </summary>
    internal GrantService(InternalContext internalContext) : this(internalContext, x => true)
    {
    }

    /// <summary>
    /// The name goes through int.Parse in GrantInstanceService, so a non-numeric name throws when
    /// the indexer is read. Neither indexer uses _grantList; the instance applies its own scoping.
    /// </summary>
    public IGrantInstance this[string name]
    {
        get { return new GrantInstanceService(name, _internalContext); }
    }

    public IGrantInstance this[int id]
    {
        get { return new GrantInstanceService(id, _internalContext); }
    }

    /// <summary>
    /// The new entity is read back through the int indexer by the GrantId it has after saving. That
    /// way the returned DTO comes from the scoped instance query with its navigations included.
    /// </summary>
    public async Task<GrantDataDto> CreateAsync(GrantUpdateDto item)
    {
        _internalContext.ValidatePermissions();

        var entity = await ValidateAddGrantAsync(item);

        await _internalContext.CoreRepo.SaveChangesAsync();
        return await this[entity.GrantId].DataAsync();
    }

    /// <summary>
    /// Every item is validated and staged before the single save. If a later item fails validation,
    /// the exception is thrown before SaveChangesAsync, and the items staged before it remain in
    /// the shared repository unsaved.
    /// </summary>
    public async Task CreateBulkAsync(List<GrantUpdateDto> items)
    {
        if (items.Count == 0) return;
        _internalContext.ValidatePermissions();

        foreach (var item in items)
        {
            await ValidateAddGrantAsync(item);
        }

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    /// <summary>
    /// OrgId is set before ApplyTo so that group lookups are limited to this organization's groups;
    /// resources are not filtered by organization. The entity is only added to the repository here,
    /// not saved.
    /// </summary>
    private async Task<Grant> ValidateAddGrantAsync(GrantUpdateDto item)
    {
        await new GrantUpdateDtoValidator().ValidateAndThrowAsync(item);

        var entity = new Grant()
        {
            OrgId = _internalContext.EntityOrg.OrgId,
        };

        item.ApplyTo(entity,
                _internalContext.CoreRepo.Groups.Items.Where(x => x.OrgId == entity.OrgId),
                _internalContext.CoreRepo.Resources.Items);
        _internalContext.CoreRepo.Grants.Add(entity);
        return entity;
    }


    public Model.MetaData Info()
    {
        return new Model.MetaData()
        {
            EntityName = "Grant",
            FileFormats = ["csv"]
        };
    }

    /// <summary>
    /// Processing runs in this order: validate, filter, optionally count, order, then page. NoCount
    /// skips the count query. CountOnly returns after the count with no Items.
    /// </summary>
    public async Task<QueryResult<GrantItemDto>> ListAsync(GrantQueryDto? queryRequest)
    {
        // A null request becomes a default GrantQueryDto, so every later step can read its fields.
        queryRequest ??= new GrantQueryDto();

        var result = new QueryResult<GrantItemDto>()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum,
        };
        _internalContext.ValidatePermissions();
        // A download request is checked by its own validator, and a normal request by the query
        // validator.
        if (queryRequest.IsDownLoad())
        {
            new GrantDownLoadQueryValidator().ValidateAndThrow(queryRequest);
        }
        else
        {
            new GrantQueryRequestValidator().ValidateAndThrow(queryRequest);
        }
        IQueryable<GrantItemDto> iq = GrantItemDto.Select(_grantList);
        var filtered = ApplyFilter(iq, queryRequest);

        if (!queryRequest.NoCount)
        {
            result.TotalCount = await filtered.GetCountAsync();
        }

        if (queryRequest.CountOnly) return result;

        IOrderedQueryable<GrantItemDto>? orderedQuery = null;
        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            // Without an OrderBy, results are sorted by GrantId so that Skip and Take give
            // consistent pages.
            orderedQuery = filtered.OrderBy(x => x.GrantId);
        }
        else
        {
            // OrderBy is a Dynamic LINQ string, such as "GroupName desc".
            orderedQuery = filtered.OrderBy(queryRequest.OrderBy);
        }
        // Skip and Take come from the PageSize and PageNum copied into result.
        var sql = orderedQuery.Skip(result.Skip()).Take(result.Take());

        result.Items = await sql.GetListAsync();
        return result;
    }

    public Task<QueryResult<GrantItemDto>> ListAsync()
    {
        return ListAsync(new GrantQueryDto());
    }

    /// <summary>
    /// Builds a service with no extra predicate. Empty or whitespace JSON, or JSON that
    /// deserializes to null, gives a default query. SetDownload makes ListAsync use the download
    /// validator.
    /// </summary>
    internal static async Task<List<GrantItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
    {
        var grantService = new GrantService(internalContext);
        var jsonqry = fileRequestItem.FileRequestParametersJson ?? string.Empty;
        GrantQueryDto query;
        if (!string.IsNullOrWhiteSpace(jsonqry))
        {
            query = System.Text.Json.JsonSerializer.Deserialize<GrantQueryDto>(jsonqry) ?? new GrantQueryDto();
        }
        else
        {
            query = new GrantQueryDto();
        }
        query.SetDownload();
        var result = await grantService.ListAsync(query);
        return result.Items;
    }

    /// <summary>
    /// Each non-null field adds one Where clause, and the clauses combine as AND. A GrantIdList
    /// that is not null but empty therefore matches no rows.
    /// </summary>
    internal static IQueryable<GrantItemDto> ApplyFilter(IQueryable<GrantItemDto> source, GrantQueryDto query)
    {
        IQueryable<GrantItemDto> iq = source;
        if (query.Clear != null)
        {
            iq = iq.Where(x => x.Clear == query.Clear);
        }

        if (query.Deny != null)
        {
            iq = iq.Where(x => x.Deny == query.Deny);
        }

        if (query.FromExpiresDateTimeUtc != null)
        {
            iq = iq.Where(x => x.ExpiresDateTimeUtc >= query.FromExpiresDateTimeUtc);
        }

        if (query.ToExpiresDateTimeUtc != null)
        {
            iq = iq.Where(x => x.ExpiresDateTimeUtc <= query.ToExpiresDateTimeUtc);
        }

        if (query.GrantIdList != null)
        {
            iq = iq.Where(x => query.GrantIdList.Contains(x.GrantId));
        }

        if (query.GroupName != null)
        {
            iq = iq.Where(x => query.GroupName == x.GroupName);
        }

        if (query.ResourceName != null)
        {
            iq = iq.Where(x => query.ResourceName == x.ResourceName);
        }

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            // Search matches a substring of either the resource name or the group name.
            iq = iq.Where(x => x.ResourceName.Contains(query.Search) || x.GroupName.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // Where is a Dynamic LINQ predicate string, applied after all the typed filters.
            iq = iq.Where(query.Where);
        }

        return iq;
    }


    /// <summary>
    /// Only grants visible through _grantList can be deleted; ids outside the scoping are ignored.
    /// SaveChangesAsync runs only when at least one id matched.
    /// </summary>
    public async Task DeleteBulkAsync(List<int> grantIds)
    {
        if (grantIds.Count == 0) return;
        _internalContext.ValidatePermissions();
        var grants = _grantList.Where(x => grantIds.Contains(x.GrantId));
        if (grants.Any())
        {
            foreach (var grant in grants)
            {
                _internalContext.CoreRepo.Grants.Delete(grant);
            }

            await _internalContext.CoreRepo.SaveChangesAsync();
        }
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(GrantQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(GrantQueryDto query, string? format) => throw new NotImplementedException();
}

/// <summary>
/// Wraps a single grant id.
/// </summary>
internal class GrantInstanceService : IGrantInstance, IEntityInstance<GrantDataDto, GrantUpdateDto>
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Grant> _grants;

    internal GrantInstanceService(string stringkey, InternalContext internalContext) : this(int.Parse(stringkey), internalContext)
    {
    }

    /// <summary>
    /// Applies the same admin or membership scoping as GrantService. Group, Resource and Org are
    /// included so the grant and its related entities load together.
    /// </summary>
    internal GrantInstanceService(int intkey, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _grants = internalContext.CoreRepo.Grants.Items.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId).Where(x => x.GrantId == intkey).Include(x => x.Group).Include(x => x.Resource).Include(x => x.Org);
        
        if (internalContext.UserItemDto.IsAdmin)
        {
            _grants = internalContext.CoreRepo.Grants.Items.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId).Where(x => x.GrantId == intkey).Include(x => x.Group).Include(x => x.Resource).Include(x => x.Org);
        }
        else
        {
            var groupIds = internalContext.CoreRepo.Memberships.Items
                .Where(n => n.UserId == _internalContext.UserItemDto.UserId)
                .Select(n => n.GroupId).ToList();
            _grants = internalContext.CoreRepo.Grants.Items.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.GrantId == intkey && groupIds.Contains(x.GroupId)).Include(x => x.Group).Include(x => x.Resource).Include(x => x.Org);
        }
    }


    /// <summary>
    /// Each read runs a synchronous query. First throws InvalidOperationException when the grant
    /// does not exist or is not visible to the user.
    /// </summary>
    public IGroupInstance Group
    {
        get { return new GroupInstanceService(_grants.First().GroupId, _internalContext); }
    }

    public IResourceInstance Resource
    {
        get { return new ResourceInstanceService(_grants.First().ResourceId, _internalContext); }
    }


    /// <summary>
    /// FirstAsync throws when no visible grant matches. The result is converted from Grant to
    /// GrantDataDto by an explicit cast.
    /// </summary>
    public async Task<GrantDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();
        return (GrantDataDto)await _grants.FirstAsync();
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();
        var item = await _grants.FirstAsync();

        _internalContext.CoreRepo.Grants.Delete(item);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }


    /// <summary>
    /// The item is validated before permissions are checked. The entity comes from a tracking query
    /// and is changed in place by ApplyTo, and its group lookups are limited to the grant's
    /// organization. After saving, the grant is re-read through DataAsync.
    /// </summary>
    public async Task<GrantDataDto> UpdateAsync(GrantUpdateDto item)
    {
        await new GrantUpdateDtoValidator().ValidateAndThrowAsync(item);
        _internalContext.ValidatePermissions();
        var grant = await _grants.FirstAsync();
        item.ApplyTo(grant,
                _internalContext.CoreRepo.Groups.Items.Where(x => x.OrgId == grant.OrgId),
                _internalContext.CoreRepo.Resources.Items);
        _internalContext.CoreRepo.Grants.Update(grant);
        await _internalContext.CoreRepo.SaveChangesAsync();
        return await DataAsync();
    }
}
