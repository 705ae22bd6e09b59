/*
 * Reads and creates group memberships, with every read confined to a single user's memberships.
 * The constructor builds one base query for that user, and the indexer, ListAsync and
 * MyMembershipListAsync all build on it. Both list methods hand off to GetMemberShip, which
 * validates the request, projects rows to item DTOs, filters, counts, orders and pages them into
 * the result they prepared. ProcessDownLoad turns a stored file request back into a query, marks
 * it as a download and lists it through a MembershipService built from the same context.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using System.Linq.Dynamic.Core;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
namespace BraroLio.Portal.Service.OrgServices;

public class UserMembershipService : IMembership
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Membership> _membershipList;
    private readonly int _userId;

    internal UserMembershipService(InternalContext internalContext, int userId)
    {
        this._internalContext = internalContext;
        this._userId = userId;
        // The id is assigned before this check, but the exception stops the service from being
        // used at all.
        if (userId == 0)
        {
            throw new AlsalioInvalidReferenceException("UserId=0");
        }

        // This query is deferred and held, not run here, so each later listing runs it again
        // against the database. AsNoTracking keeps the rows out of the change tracker, and the
        // Include loads each row's Group.
        this._membershipList = _internalContext.CoreRepo.Memberships.Items
            .AsNoTracking()
            .Where(mem => mem.UserId == userId)
            .Include(mem => mem.Group);
    }

    /// <summary>
    /// Each access makes a new instance that shares the user-scoped base query.
    /// </summary>
    public IMembershipInstance this[int id]
        => new MembershipInstanceService(id, _internalContext, this._membershipList);


    public async Task<MembershipDataDto> CreateAsync(MembershipUpdateDto item)
    {
        _internalContext.ValidatePermissions();
        await new MembershipUpdateDtoValidator().ValidateAndThrowAsync(item);
        var entity = new Membership
        {
            OrgId = _internalContext.EntityOrg.OrgId,
        };
        // The group and user sources passed to ApplyTo are limited to the caller's org.
        item.ApplyTo(
            entity,
            _internalContext.CoreRepo.Groups.Items.Where(x => x.OrgId == entity.OrgId),
            _internalContext.CoreRepo.Users.Items.Where(x => x.OrgId == entity.OrgId));

        _internalContext.CoreRepo.Memberships.Add(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // The result is read back through the indexer after saving, so it reflects the stored row
        // and its generated MembershipId.
        return await this[entity.MembershipId].DataAsync();
    }



    public MetaData Info()
    {
        return new MetaData()
        {
            EntityName = nameof(Membership),
            FileFormats = new[] { "csv" }
        };
    }

    public async Task<QueryResult<MembershipItemDto>>ListAsync(MembershipQueryDto queryRequest)
    {
        queryRequest ??= new MembershipQueryDto();
        var result = new QueryResult<MembershipItemDto>()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        _internalContext.ValidatePermissions();
        return await GetMemberShip(queryRequest, result);
    }

    public async Task<QueryResult<MembershipItemDto>>MyMembershipListAsync(MembershipQueryDto queryRequest)
    {
        queryRequest ??= new MembershipQueryDto();
        var result = new QueryResult<MembershipItemDto>()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };     

        // Unlike ListAsync, this path does not call ValidatePermissions.
        return await GetMemberShip(queryRequest, result);
    }


    public Task<QueryResult<MembershipItemDto>>ListAsync()
        => ListAsync(new MembershipQueryDto());

    internal static async Task<List<MembershipItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
    {
        var _service = new MembershipService(internalContext);

        string json = fileRequestItem.FileRequestParametersJson ?? string.Empty;
        // Empty, whitespace or JSON null parameters all fall back to a default query.
        MembershipQueryDto query = string.IsNullOrWhiteSpace(json)
            ? new MembershipQueryDto()
            : JsonSerializer.Deserialize<MembershipQueryDto>(json) ?? new MembershipQueryDto();

        query.SetDownload();
        QueryResult<MembershipItemDto> result = await _service.ListAsync(query);
        return result.Items;
    }



    /// <summary>
    /// Each filter is applied only when its query field is set, and filters combine with AND.
    /// Search matches a substring in any of the three text columns.
    /// </summary>
    internal static IQueryable<MembershipItemDto> ApplyFilter(IQueryable<MembershipItemDto> source, MembershipQueryDto query)
    {
        IQueryable<MembershipItemDto> filter = source;
        if (query.GroupName != null) filter = filter.Where(x => query.GroupName == x.GroupName);
        if (query.OrgUserName != null) filter = filter.Where(x => query.OrgUserName == x.OrgUserName); 
        if (query.OrgUserId != null) filter = filter.Where(x => query.OrgUserId == x.OrgUserId);
        if (query.MembershipIdList != null) filter = filter.Where(x => query.MembershipIdList.Contains(x.MembershipId));
        if (query.UserId != null) filter = filter.Where(x => query.UserId == x.UserId);
        if (!string.IsNullOrWhiteSpace(query.Search)) filter = filter.Where(x =>
            x.GroupName!.Contains(query.Search) ||
            x.OrgUserName!.Contains(query.Search) || 
            x.OrgUserId!.Contains(query.Search));
            // The Where text is a System.Linq.Dynamic.Core expression parsed against
            // MembershipItemDto.
            if (!String.IsNullOrWhiteSpace(query.Where)) filter =
                filter.Where(query.Where);
        return filter;
    }




    private async Task<QueryResult<MembershipItemDto>> GetMemberShip(MembershipQueryDto queryRequest, QueryResult<MembershipItemDto> result)
    {
        if (queryRequest == null)
        {
            throw new AlsalioBadRequestException("Request can not benull");
        }
        // Download requests are checked by their own validator.
        if (queryRequest.IsDownLoad())
        {
            new MembershipDownLoadQueryValidator().ValidateAndThrow(queryRequest);
        }
        else
        {
            new MembershipQueryRequestValidator().ValidateAndThrow(queryRequest);
        }

        IQueryable<MembershipItemDto> listSelect = MembershipItemDto.Select(this._membershipList);
        IQueryable<MembershipItemDto> filtered = ApplyFilter(listSelect, queryRequest);


        // With NoCount set, TotalCount is left unassigned.
        if (!queryRequest.NoCount)
        {
            // EF Core queries implement IAsyncEnumerable and are counted asynchronously. Other
            // queryables, such as in-memory ones, take the synchronous branch, because CountAsync
            // would throw for them.
            if (filtered is IAsyncEnumerable<MembershipItemDto>)
            {
                result.TotalCount = await filtered.CountAsync();
            }
            else
            {
                result.TotalCount = filtered.Count();
            }

        }
        if (queryRequest.CountOnly)
        {
            // A count-only request returns here with Items never set.
            return result;
        }

        IOrderedQueryable<MembershipItemDto>? ordered = null;
        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            // Without an OrderBy, rows are sorted by MembershipId so that pages stay stable
            // between calls. For example, if Skip gives 20 and Take gives 10, the call returns the
            // 21st to 30th ids.
            ordered = filtered.OrderBy(x => x.MembershipId);
        }
        else
        {
            // OrderBy is a dynamic LINQ string, such as "GroupName desc".
            ordered = filtered.OrderBy(queryRequest.OrderBy);
        }
        var pageQuery = ordered
            .Skip(result.Skip())
            .Take(result.Take());

        if (pageQuery is IAsyncEnumerable<MembershipItemDto>)
        {
            result.Items = await pageQuery.ToListAsync();
        }
        else
        {
            result.Items = new List<MembershipItemDto>();
            result.Items.AddRange(pageQuery);
        }
        return result;
    }




    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query, string? format) => throw new NotImplementedException();
    public IMembershipInstance this[string name] => new MembershipInstanceService(name, _internalContext);
    /// <summary>
    /// Bulk creation is handed to a MembershipService built from the same context.
    /// </summary>
    public Task CreateBulkAsync(List<MembershipUpdateDto> items) => new MembershipService(_internalContext).CreateBulkAsync(items);
}
