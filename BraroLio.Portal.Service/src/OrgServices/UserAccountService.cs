/*
 * Handles the collection side of user-account links: paged and filtered listing, bulk deletion,
 * and an indexer that hands out a per-id instance service for single-row work. The constructor
 * keeps one untracked base query over the repository's user accounts. ListAsync projects that
 * query to item DTOs, and DeleteBulkAsync filters it by id. ListAsync checks permissions, can
 * count the filtered rows, then orders them and takes one page, so the count and the page come
 * from the same filter.
 */
using System.Linq;
using Common.Exceptions;
using Common.Interface;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using FluentValidation;

namespace BraroLio.Portal.Service.OrgServices;

internal class UserAccountService : IUserAccount, IEntity<IUserAccountInstance, UserAccountDataDto, UserAccountUpdateDto, UserAccountQueryDto, UserAccountItemDto>
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Rows read through this query are not tracked by the context.
    /// </summary>
    private readonly IQueryable<UserAccount> _userAccountList;

    internal UserAccountService(
        InternalContext internalContext)
    {
        _internalContext = internalContext;
        _userAccountList = _internalContext.CoreRepo.UserAccounts.Items.AsNoTracking();
    }

    public IUserAccountInstance this[string name] => throw new NotImplementedException();

    public IUserAccountInstance this[int id]
    {
        // Each access builds a new instance service, and no query runs until one of its methods is
        // called, so an unknown id only shows up there as an empty DTO or a no-op.
        get { return new UserAccountInstanceService(id, _internalContext); }
    }

    public Task<UserAccountDataDto> CreateAsync(UserAccountUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(UserAccountQueryDto query)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(UserAccountQueryDto query, string format)
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<UserAccountItemDto>> ListAsync(UserAccountQueryDto? queryRequest)
    {
        // A null request falls back to the default query settings.
        queryRequest ??= new UserAccountQueryDto();
        var result = new QueryResult<UserAccountItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };
        // Permissions are checked before any query runs, after the page fields have been copied
        // into the result.
        _internalContext.ValidatePermissions();
        var selectQuery = UserAccountItemDto.Select(_userAccountList);
        var filtered = ApplyFilter(selectQuery, queryRequest);
        // When NoCount is set, TotalCount keeps its default value.
        if (!queryRequest.NoCount)
        {
            if (filtered is IAsyncEnumerable<UserItemDto>)
            {
                result.TotalCount = await filtered.CountAsync();
            }
            else
            {
                result.TotalCount = filtered.Count();
            }
        }

        // this parameter ignores request to retrieve items
        if (queryRequest.CountOnly)
        {
            // The page fields are still filled in, and so is TotalCount unless NoCount was also
            // set.
            return result;
        }

        // Ordering by AccountId gives Skip and Take a fixed sequence, and their values come from
        // the result's page size and page number.
        var ordered = filtered
            .OrderBy(x => x.AccountId)
            .Skip(result.Skip())
            .Take(result.Take());
        if (result is IAsyncEnumerable<UserItemDto>)
        {
            result.Items = await ordered.ToListAsync();
        }
        else
        {
            var items = new List<UserAccountItemDto>();
            items.AddRange(ordered);
            result.Items = items;
        }

        return await System.Threading.Tasks.Task.FromResult(result);
    }

    /// <summary>
    /// The filters are combined with AND. Search is matched as a substring against four text
    /// columns, and null columns count as empty strings. Example: Search "12" keeps a row whose
    /// AccountNumber contains "12" even when its names do not.
    /// </summary>
    internal static IQueryable<UserAccountItemDto> ApplyFilter(IQueryable<UserAccountItemDto> source, UserAccountQueryDto query)
    {
        var filtered = source;

        if (query.UserId.HasValue)
        {
            // This filter applies only when a UserId is supplied.
            filtered = filtered.Where(x => query.UserId == x.UserId);
        }

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            filtered = filtered.Where(x => ((x.CustomerName ?? string.Empty).Contains(query.Search))
                                             || ((x.CustomerCode ?? string.Empty).Contains(query.Search))
                                             || ((x.AccountName ?? string.Empty).Contains(query.Search))
                                             || ((x.AccountNumber ?? string.Empty).Contains(query.Search)));
        }

        return filtered;
    }


    /// <summary>
    /// Lists with the default settings of a new query.
    /// </summary>
    public Task<QueryResult<UserAccountItemDto>> ListAsync()
    {
        UserAccountQueryDto query = new();
        return ListAsync(query);
    }

    /// <summary>
    /// An empty list throws a bad-request error before the permission check. Otherwise each
    /// matching row is deleted and all deletions are saved in one call, and ids with no row are
    /// ignored.
    /// </summary>
    public async Task DeleteBulkAsync(List<int> ids)
    {
        if (ids.Count > 0)
        {
            _internalContext.ValidatePermissions();

            var query = _userAccountList
                .Where(x => ids.Contains(x.UserrAccountId));
            // Any and the foreach each run the query against the store, and nothing is saved when
            // no row matches.
            if (query.Any())
            {
                foreach (var item in query)
                {
                    _internalContext.CoreRepo.UserAccounts.Delete(item);
                }

                await _internalContext.CoreRepo.SaveChangesAsync();


            }
        }
        else
        {
            throw new AlsalioBadRequestException("Please include user account Id in request");

        }
    }
}
