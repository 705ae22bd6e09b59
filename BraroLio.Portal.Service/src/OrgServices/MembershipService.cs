/*
 * Lists, filters, pages and creates memberships of the current org. Every constructor limits its
 * base query to the context's org, and the indexers hand single memberships to
 * MembershipInstanceService. Creation goes through ValidateAndCreateAsync, which validates the
 * DTO, rejects a user and group pair already stored, and adds the entity but leaves saving to the
 * caller. ListAsync checks permissions, validates the query, runs ApplyFilter, then counts, orders
 * and pages. ProcessDownLoad feeds ListAsync a query parsed from a file request's JSON in download
 * mode.
 */
using System.Text.Json;
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

public class MembershipService : IMembership
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Membership> _membershipList;

    /// <summary>
    /// A read-only query with Group loaded, used both for listing and for the duplicate check
    /// before creation.
    /// </summary>
    internal MembershipService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        _membershipList = _internalContext.CoreRepo.Memberships.Items.AsNoTracking()
            .Include(mem => mem.Group).Where(mem => mem.OrgId == _internalContext.EntityOrg.OrgId);
    }

    internal MembershipService(InternalContext internalContext, int? userId)
    {
        // A null userId is rejected before any field is set.
        if (!userId.HasValue)
        {
            throw new AlsalioInvalidReferenceException($"userId {userId}");
        }

        _internalContext = internalContext;
        _membershipList = _internalContext.CoreRepo.Memberships.Items.AsNoTracking()
            .Include(mem => mem.Group).Where(mem => mem.UserId == userId && mem.OrgId == _internalContext.EntityOrg.OrgId);
    }

    internal MembershipService(InternalContext internalContext, IQueryable<Membership> membershipList)
    {
        _internalContext = internalContext;
        _membershipList = membershipList.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId);
    }

    /// <summary>
    /// The instance service parses the name as an int id, so a non-numeric name throws.
    /// </summary>
    public IMembershipInstance this[string name] => new MembershipInstanceService(name, _internalContext);

    public IMembershipInstance this[int id] => new MembershipInstanceService(id, _internalContext);

    public async Task<MembershipDataDto> CreateAsync(MembershipUpdateDto item)
    {
        _internalContext.ValidatePermissions();
        var entity = await ValidateAndCreateAsync(item);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Reloads the saved row by its id through the instance service, which repeats the
        // permission check.
        return await this[entity.MembershipId].DataAsync();
    }

    public async Task CreateBulkAsync(List<MembershipUpdateDto> items)
    {
        // An empty list returns before the permission check and without saving.
        if (items.Count == 0)
        {
            return;
        }

        _internalContext.ValidatePermissions();

        // The database check in ValidateAndCreateAsync does not see entities that were added but
        // not yet saved, so this set catches a pair repeated within the batch. For two items both
        // with user 5 and group 7, the second Add returns false and the method throws before
        // SaveChangesAsync runs.
        var seen = new HashSet<(int?, int?)>();
        foreach (var itemDto in items)
        {
            var membership = await ValidateAndCreateAsync(itemDto);
            if (!seen.Add((membership.User?.UserId, membership.Group?.GroupId)))
            {
                throw new AlsalioArgumentException("Membership already exists");
            }
        }

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    private async Task<Membership> ValidateAndCreateAsync(MembershipUpdateDto item)
    {
        await new MembershipUpdateDtoValidator().ValidateAndThrowAsync(item);
        // Compares the DTO's user and group ids against the stored memberships of this org only.
        var membershipExists = await _membershipList.AnyAsync(membership =>
            membership.UserId == item.UserId && membership.GroupId == item.GroupId);
        if (membershipExists)
        {
            throw new AlsalioArgumentException("Membership already exists");
        }

        // OrgId is set before ApplyTo so that the group and user lookups below are limited to the
        // same org.
        var entity = new Membership
        {
            OrgId = _internalContext.EntityOrg.OrgId
        };
        item.ApplyTo(entity,
            _internalContext.CoreRepo.Groups.Items.Where(x => x.OrgId == entity.OrgId),
            _internalContext.CoreRepo.Users.Items.Where(x => x.OrgId == entity.OrgId));
        _internalContext.CoreRepo.Memberships.Add(entity);
        return entity;
    }

    public MetaData Info()
    {
        return new MetaData()
        {
            EntityName = "Membership",
            FileFormats = ["csv"],
        };
    }

    public async Task<QueryResult<MembershipItemDto>> ListAsync(MembershipQueryDto? queryRequest)
    {
        queryRequest ??= new MembershipQueryDto();
        var queryResult = new QueryResult<MembershipItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        // Get permissions of not looking at yourself
        var userId = this._internalContext.UserItemDto.UserId;
        // The permission check is skipped only when the requested UserId equals the caller's own
        // id.
        if (userId != queryRequest.UserId)
        {
            this._internalContext.ValidatePermissions();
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

        var membershipItemDtos = MembershipItemDto.Select(_membershipList);
        var filtered = ApplyFilter(membershipItemDtos, queryRequest);
        // Counting runs on the filtered query before ordering and paging, so TotalCount is the
        // full match count. With NoCount set, TotalCount keeps its default.
        if (!queryRequest.NoCount)
        {
            // EF Core queries implement IAsyncEnumerable and are counted asynchronously. Other
            // sources, such as an in-memory queryable passed to the third constructor, fall back
            // to the synchronous Count.
            if (filtered is IAsyncEnumerable<MembershipItemDto>)
            {
                queryResult.TotalCount = await filtered.CountAsync();
            }
            else
            {
                queryResult.TotalCount = filtered.Count();
            }
        }

        // CountOnly returns without items. If NoCount is also set, the result carries only the
        // page fields.
        if (queryRequest.CountOnly)
        {
            return queryResult;
        }

        IOrderedQueryable<MembershipItemDto>? ordered = null;
        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            // A fixed order by MembershipId keeps page boundaries stable when the request names no
            // order.
            ordered = filtered.OrderBy(x => x.MembershipId);
        }
        else
        {
            // System.Linq.Dynamic.Core parses the OrderBy string, for example "GroupName desc".
            ordered = filtered.OrderBy(queryRequest.OrderBy);
        }

        var takeQuery = ordered
            .Skip(queryResult.Skip())
            .Take(queryResult.Take());
        if (takeQuery is IAsyncEnumerable<MembershipItemDto>)
        {
            queryResult.Items = await takeQuery.ToListAsync();
        }
        else
        {
            queryResult.Items = new List<MembershipItemDto>(takeQuery);
        }

        return queryResult;
    }

    public Task<QueryResult<MembershipItemDto>> ListAsync()
    {
        return ListAsync(new MembershipQueryDto());
    }

    internal static async Task<List<MembershipItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem,
        InternalContext internalContext)
    {
        var service = new MembershipService(internalContext);

        // Try deserializing the json
        string filterParameters = fileRequestItem.FileRequestParametersJson ?? string.Empty;
        // Empty or whitespace JSON, and JSON that deserializes to null, both give a default query.
        var membershipQueryDto = string.IsNullOrWhiteSpace(filterParameters)
            ? new MembershipQueryDto()
            : JsonSerializer.Deserialize<MembershipQueryDto>(filterParameters) ?? new MembershipQueryDto();
        // Marks the query as a download so that ListAsync picks the download validator.
        membershipQueryDto.SetDownload();

        var queryResults = await service.ListAsync(membershipQueryDto);
        return queryResults.Items;
    }

    internal static IQueryable<MembershipItemDto> ApplyFilter(IQueryable<MembershipItemDto> source,
        MembershipQueryDto query)
    {
        // Each non-null criterion adds another Where, so all the criteria given must hold
        // together. For GroupId 7 and UserId 5, only memberships matching both remain.
        var filter = source;
        if (query.GroupName != null)
        {
            filter = filter.Where(mem => query.GroupName == mem.GroupName);
        }

        if (query.GroupId != null)
        {
            filter = filter.Where(mem => query.GroupId == mem.GroupId);
        }

        if (query.OrgUserName != null)
        {
            filter = filter.Where(mem => query.OrgUserName == mem.OrgUserName);
        }

        if (query.OrgUserId != null)
        {
            filter = filter.Where(mem => query.OrgUserId == mem.OrgUserId);
        }

        if (query.MembershipIdList != null)
        {
            filter = filter.Where(mem => query.MembershipIdList.Contains(mem.MembershipId));
        }

        if (query.UserId != null)
        {
            filter = filter.Where(mem => query.UserId == mem.UserId);
        }

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            // Search is a substring match that succeeds if any one of group name, org user name or
            // org user id contains it.
            filter = filter.Where(x =>
                x.GroupName.Contains(query.Search)
                || x.OrgUserName.Contains(query.Search)
                || x.OrgUserId.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // Where is a Dynamic LINQ expression string, applied after the fixed filters.
            filter = filter.Where(query.Where);
        }

        return filter;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query, string? format) => throw new NotImplementedException();
    /// <summary>
    /// The memberships of the calling user in this org.
    /// </summary>
    public Task<QueryResult<MembershipItemDto>> MyMembershipListAsync(MembershipQueryDto queryRequest) =>
        new UserMembershipService(_internalContext, _internalContext.UserItemDto.UserId).MyMembershipListAsync(queryRequest);
}
