/*
 * Lists and creates purchase groups for the current org, and hands out per-group services for work
 * on a single group. Both constructors narrow the group source to the caller's org. The indexers
 * build a PurchaseGroupInstanceService by name or id, and CreateAsync uses the id indexer to
 * return the saved group. ListAsync projects groups to item DTOs and filters them through
 * ApplyFilter, can count the matches, then orders and pages the query before reading the list.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class PurchaseGroupService : IPurchaseGroup
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// This org-scoped source serves listing and the duplicate-name check, and the first
    /// constructor reads it without change tracking.
    /// </summary>
    private readonly IQueryable<PurchaseGroup> _purchaseGroupList;

    internal PurchaseGroupService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        _purchaseGroupList = _internalContext.CoreRepo.PurchaseGroups.Items
            .AsNoTracking()
            .Where(purchaseGroup => purchaseGroup.OrgId == _internalContext.EntityOrg.OrgId);
    }

    internal PurchaseGroupService(InternalContext internalContext, IQueryable<PurchaseGroup> purchaseGroupList)
    {
        _internalContext = internalContext;
        // The supplied query is narrowed again to the current org, so a caller cannot widen
        // results beyond that org.
        _purchaseGroupList = purchaseGroupList.Where(group => group.OrgId == _internalContext.EntityOrg.OrgId);
    }

    /// <summary>
    /// Each access creates a new instance service whose own query is scoped to the org, not to
    /// _purchaseGroupList.
    /// </summary>
    public IPurchaseGroupInstance this[string name] => new PurchaseGroupInstanceService(name, _internalContext);

    public IPurchaseGroupInstance this[int id] => new PurchaseGroupInstanceService(id, _internalContext);

    public async Task<PurchaseGroupDataDto> CreateAsync(PurchaseGroupCreateDto item)
    {
        //Validate Permission
        _internalContext.ValidatePermissions();

        //Run Validation
        await new PurchaseGroupCreateDtoValidator().ValidateAndThrowAsync(item);

        // Names must be unique within the listed groups, and this check runs before anything is
        // added.
        if (await _purchaseGroupList.AnyAsync(group => group.PurchaseGroupName == item.PurchaseGroupName))
        {
            throw new AlsalioArgumentException("Purchase Group name already exists");
        }

        //Save into database
        var entity = new PurchaseGroup()
        {
            OrgId = _internalContext.EntityOrg.OrgId,
            PurchaseGroupCode = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Trim('=')
        };

        // ApplyTo runs after OrgId and the code are set. The code is a new GUID's 16 bytes in
        // base64, which is 24 characters ending in two '=' signs, trimmed to 22.
        item.ApplyTo(entity);
        _internalContext.CoreRepo.PurchaseGroups.Add(entity);

        await _internalContext.CoreRepo.SaveChangesAsync();

        // The generated PurchaseGroupId is read after SaveChangesAsync, and the group is read
        // again so the result carries org and customer data.
        return await this[entity.PurchaseGroupId].DataAsync();
    }

    public async Task<QueryResult<PurchaseGroupItemDto>> ListAsync(PurchaseGroupQueryDto? queryRequest)
    {
        // A null request is treated as a default query with no filters.
        queryRequest ??= new PurchaseGroupQueryDto();

        var result = new QueryResult<PurchaseGroupItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        //Validate Permission
        _internalContext.ValidatePermissions();

        //Run Validation
        await new PurchaseGroupQueryRequestValidator().ValidateAndThrowAsync(queryRequest);

        if (_purchaseGroupList != null)
        {
            var query = _purchaseGroupList
                .Select(item => new PurchaseGroupItemDto
                {
                    PurchaseGroupId = item.PurchaseGroupId,
                    PurchaseGroupName = item.PurchaseGroupName,
                    PurchaseGroupCode = item.PurchaseGroupCode,
                    OrgId = item.OrgId,
                    OrgCode = item.Org.OrgCode,
                    OrgName = item.Org.OrgName,
                    CustomerId = item.CustomerId,
                    CustomerCode = item.Customer.CustomerCode,
                    CustomerName = item.Customer.CustomerName,
                    IconUrl = item.IconUrl
                });

            var filtered = ApplyFilter(query, queryRequest);

            // The count is taken on the filtered query before ordering and paging, so it covers
            // every match and not just one page.
            if (!queryRequest.NoCount)
            {
                result.TotalCount = await filtered.GetCountAsync();
            }

            // CountOnly returns without Items, and if NoCount is also set, TotalCount stays unset
            // as well.
            if (queryRequest.CountOnly)
            {
                return result;
            }

            IOrderedQueryable<PurchaseGroupItemDto>? orderedQuery = null;
            // Without an OrderBy string, results sort by id so that paging is stable. Otherwise
            // System.Linq.Dynamic.Core parses the string, for example "PurchaseGroupName desc".
            if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            {
                orderedQuery = filtered
                    .OrderBy(x => x.PurchaseGroupId);
            }
            else
            {
                orderedQuery = filtered.OrderBy(queryRequest.OrderBy);
            }

            var pagedResults = orderedQuery
                .Skip(result.Skip())
                .Take(result.Take());

            result.Items = await pagedResults.GetListAsync();
        }

        return result;
    }

    public Task<QueryResult<PurchaseGroupItemDto>> ListAsync()
    {
        return ListAsync(new PurchaseGroupQueryDto());
    }

    public MetaData Info()
    {
        return new MetaData()
        {
            EntityName = nameof(PurchaseGroup)
        };
    }

    /// <summary>
    /// Each filter that is given adds another Where, so all conditions must hold together, and
    /// filters that are absent add nothing.
    /// </summary>
    private static IQueryable<PurchaseGroupItemDto> ApplyFilter(IQueryable<PurchaseGroupItemDto> source, PurchaseGroupQueryDto query)
    {
        var result = source;
        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            // Search is a substring match on the group name or the org code.
            result = result.Where(x => x.PurchaseGroupName.Contains(query.Search) || x.OrgCode.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // Where is a dynamic LINQ predicate string over the item DTO's properties, such as
            // "CustomerId == 5".
            result = result.Where(query.Where);
        }

        // An id list that is non-null but empty matches no groups.
        if (query.PurchaseGroupIdList != null)
        {
            result = result.Where(x => query.PurchaseGroupIdList.Contains(x.PurchaseGroupId));
        }

        if (!string.IsNullOrWhiteSpace(query.PurchaseGroupName))
        {
            result = result.Where(x => x.PurchaseGroupName == query.PurchaseGroupName);
        }

        if (query.CustomerId.HasValue)
        {
            result = result.Where(x => x.CustomerId == query.CustomerId);
        }

        return result;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseGroupQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseGroupQueryDto query, string? format) => throw new NotImplementedException();
}
