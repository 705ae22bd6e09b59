/*
 * Lists, filters, pages and creates users on top of an InternalContext, which supplies the
 * repository, the current login and org, and the permission check. A constructor fixes a base user
 * query, scoped either by the caller's role or by group membership, and each ListAsync call builds
 * on it in order: group-type filter, projection to UserItemDto, ApplyFilter, count, then sort and
 * page. ProcessDownLoad runs ListAsync with a request read from stored JSON and marked as a
 * download. CreateAsync adds a user for an existing login and reads it back through the id
 * indexer.
 */
using System.Linq.Dynamic.Core;
using System.Text.Json;

using Common.Exceptions;

using FluentValidation;

using Microsoft.EntityFrameworkCore;

using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;


namespace BraroLio.Portal.Service.OrgServices;

internal class UserService : IUser
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Base query fixed at construction; ListAsync starts every listing from it, so all role or
    /// group scoping happens here.
    /// </summary>
    private readonly IQueryable<User> _userList;

    internal UserService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        // Read-only listing, so the change tracker is skipped; entities from this query are not
        // tracked for updates.
        _userList = _internalContext.CoreRepo.Users.Items.AsNoTracking();
        // The first two branches are checked in order, so a login flagged both ways still takes
        // the first branch and sees every user in the current org.
        if (_internalContext.EntityLogin.IsAlsalioAdmin || _internalContext.EntityLogin.IsAlsalioOwner)
        {
            _userList = _userList.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId);
        }
        else if (_internalContext.IsUserAdminOrOwner)
        {
            _userList = _userList.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.Login.IsAlsalioAdmin == false && x.Login.IsAlsalioOwner == false);
        }
        else
        {
            // Customer ids linked to the current user within this org.
            var userCustomers = _internalContext.CoreRepo.UserCustomers.Items.Where(i => i.UserId == _internalContext.UserItemDto.UserId && i.User.OrgId == _internalContext.EntityOrg.OrgId).Select(i => i.CustomerId);
            var userDetails = _internalContext.CoreRepo.UserCustomers.Items.Where(i => userCustomers.Contains(i.CustomerId) && i.User.OrgId == _internalContext.EntityOrg.OrgId).Select(i => i.UserId);
            // Users who share at least one customer with the caller, minus every kind of admin or
            // owner. Example: if the caller is linked to customers 5 and 7, any plain user in the
            // org linked to 5 or 7 is visible, including the caller.
            _userList = _userList.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.Login.IsAlsalioAdmin == false && x.Login.IsAlsalioOwner == false && x.IsAdmin == false && x.IsOwner == false && userDetails.Contains(x.UserId));
        }
    }

    internal UserService(InternalContext internalContext, int groupId)
    {
        _internalContext = internalContext;
        // Users reached through memberships of groupId; none of the role-based narrowing of the
        // other constructor is applied.
        _userList = _internalContext.CoreRepo.Memberships.Items.AsNoTracking()
                                         .Where(mem => mem.User != null && mem.GroupId == groupId)
                                         .Include(mem => mem.User)
                                         .Select(mem => mem.User);
    }

    /// <summary>
    /// Each access builds a new instance service; nothing is cached.
    /// </summary>
    public IUserInstance this[string name] => new UserInstanceService(name, _internalContext);

    public IUserInstance this[int id] => new UserInstanceService(id, _internalContext);

    public async Task<UserDataDto> CreateAsync(UserUpdateDto item)
    {
        _internalContext.ValidatePermissions();

        // Throws a FluentValidation exception before any lookup or write.
        await new UserUpdateDtoValidator().ValidateAndThrowAsync(item);

        if (!item.LoginId.HasValue)
        {
            throw new System.Exception("LoginId is required for create user");
        }

        var entity = new User
        {
            OrgId = _internalContext.EntityOrg.OrgId,
            Login = _internalContext.CoreRepo.Logins.Get(item.LoginId.Value) ?? throw new AlsalioNotFoundException("Login not found")
        };

        // Populate entity with provided properties using ApplyTo
        item.ApplyTo(entity);

        // Update login status if needed
        if (entity.Login.Status == LoginStatus.Inactive)
        {
            // Creating a user reactivates an inactive login; the update is registered before the
            // single save below.
            entity.Login.Status = LoginStatus.Active;
            _internalContext.CoreRepo.Logins.Update(entity.Login);
        }

        // Set OrgUserId from Login when the login has an identifier
        if (!string.IsNullOrEmpty(entity.Login.UserIdentifier))
        {
            // Runs after ApplyTo, so a non-empty login identifier overwrites any OrgUserId and
            // OrgUserName taken from the request.
            entity.OrgUserId = entity.Login.UserIdentifier;
            entity.OrgUserName = entity.Login.Name;
        }

        try
        {
            _internalContext.CoreRepo.Users.Add(entity);

            await _internalContext.CoreRepo.SaveChangesAsync();
        }
        catch (System.Exception e)
        {
            // Any save failure surfaces as an argument exception that carries the original
            // message.
            throw new AlsalioArgumentException("Error saving data in db- " + e.Message);
        }

        // Reads the user back by the UserId obtained from the save, so the caller gets the same
        // shape as a normal data request.
        var userInstanceService = this[entity.UserId];
        return await userInstanceService.DataAsync();
    }

    public MetaData Info()
    {
        return new MetaData
        {
            EntityName = "User",
            FileFormats = new string[] { "csv" }
        };
    }

    public async Task<QueryResult<UserItemDto>> ListAsync(UserQueryDto? queryRequest)
    {
        // A null request is treated as the defaults.
        queryRequest ??= new UserQueryDto();
        var query = _userList;
        QueryResult<UserItemDto> queryResult = new QueryResult<UserItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        _internalContext.ValidatePermissions();

        // Download requests are checked by their own validator and regular listings by the
        // standard one.
        if (queryRequest.IsDownLoad())
        {
            await new UserDownLoadQueryValidator().ValidateAndThrowAsync(queryRequest);
        }
        else
        {
            await new UserQueryRequestValidator().ValidateAndThrowAsync(queryRequest);
        }

        // Filter by GroupTypes: only show users who have membership in groups of the specified types
        if (queryRequest.GroupTypes != null && queryRequest.GroupTypes.Count > 0)
        {
            // Keeps users with at least one membership in a group whose type id is in the list;
            // groups with no type never match.
            query = query.Where(user => user.Memberships.Any(m => m.Group.GroupTypeId.HasValue && 
                queryRequest.GroupTypes.Contains((int)m.Group.GroupTypeId.Value)));
        }

        var projectedQuery = BraroLio.Portal.Model.Interface.UserItemDto.Select(query);
        // Filters run on the projected DTO fields, not on the entity.
        var filteredQuery = ApplyFilter(projectedQuery, queryRequest);

        if (!queryRequest.NoCount)
        {
            // Queries from EF Core support async execution; other providers such as in-memory
            // sequences do not, so they fall back to a synchronous count.
            if (filteredQuery is IAsyncEnumerable<UserItemDto>)
            {
                // Counted before paging, so TotalCount covers every matching row, not just one
                // page.
                queryResult.TotalCount = await EntityFrameworkQueryableExtensions.CountAsync(filteredQuery);
            }
            else
            {
                queryResult.TotalCount = filteredQuery.Count();
            }
        }

        if (queryRequest.CountOnly)
        {
            return queryResult;
        }

        // Without OrderBy the rows are sorted by UserId so paging stays stable; otherwise the
        // string is parsed by Dynamic LINQ, for example "Name desc".
        var itemsQuery = (string.IsNullOrWhiteSpace(queryRequest.OrderBy) ? 
            filteredQuery.OrderBy(x => x.UserId) : 
            filteredQuery.OrderBy(queryRequest.OrderBy)).Skip(queryResult.Skip()).Take(queryResult.Take());

        if (itemsQuery is IAsyncEnumerable<UserItemDto>)
        {
            queryResult.Items = await EntityFrameworkQueryableExtensions.ToListAsync(itemsQuery);
        }
        else
        {
            queryResult.Items = [.. itemsQuery];
        }

        return queryResult;
    }

    public Task<QueryResult<UserItemDto>> ListAsync()
    {
        return ListAsync(new UserQueryDto());
    }

    internal static async Task<List<UserItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
    {
        // Uses the role-scoped constructor, so a download sees only what the requesting context
        // could list.
        var userService = new UserService(internalContext);
        var queryParamsJson = fileRequestItem.FileRequestParametersJson ?? string.Empty;

        // Blank JSON, or JSON that deserializes to null, falls back to a default request.
        var queryRequest = !string.IsNullOrWhiteSpace(queryParamsJson) ? 
            JsonSerializer.Deserialize<UserQueryDto>(queryParamsJson) ?? new UserQueryDto() : 
            new UserQueryDto();

        // Marks the request as a download, which makes ListAsync apply the download validator.
        queryRequest.SetDownload();

        var result = await userService.ListAsync(queryRequest);

        return result.Items;
    }

    /// <summary>
    /// Each non-null option narrows the set, and all of them combine with AND. String options must
    /// match exactly; null options are skipped.
    /// </summary>
    internal static IQueryable<UserItemDto> ApplyFilter(IQueryable<UserItemDto> source, UserQueryDto query)
    {
        if (query.OrgCode != null)
        {
            source = source.Where(x => query.OrgCode == x.OrgCode);
        }

        if (query.GivenName != null)
        {
            source = source.Where(x => query.GivenName == x.GivenName);
        }

        if (query.FamilyName != null)
        {
            source = source.Where(x => query.FamilyName == x.FamilyName);
        }

        if (query.Name != null)
        {
            source = source.Where(x => query.Name == x.Name);
        }

        if (query.UserName != null)
        {
            source = source.Where(x => query.UserName == x.UserName);
        }

        if (query.EmailVerified.HasValue)
        {
            source = source.Where(x => query.EmailVerified == x.EmailVerified);
        }

        if (query.MobileVerified.HasValue)
        {
            source = source.Where(x => query.MobileVerified == x.MobileVerified);
        }

        if (query.OrgUserName != null)
        {
            source = source.Where(x => query.OrgUserName == x.OrgUserName);
        }

        if (query.OrgUserId != null)
        {
            source = source.Where(x => query.OrgUserId == x.OrgUserId);
        }

        if (query.IsAdmin.HasValue)
        {
            source = source.Where(x => query.IsAdmin.Value == x.IsAdmin);
        }

        if (query.IsOwner.HasValue)
        {
            source = source.Where(x => query.IsOwner.Value == x.IsOwner);
        }

        if (query.UserIdList != null)
        {
            // A non-null but empty list matches no users, while an empty ExcludeUserIdList below
            // excludes none.
            source = source.Where(x => query.UserIdList.Contains(x.UserId));
        }

        if (query.UserIdentifierList != null)
        {
            source = source.Where(x => query.UserIdentifierList.Contains(x.UserIdentifier));
        }

        if (query.ExcludeUserIdList != null)
        {
            source = source.Where(x => !query.ExcludeUserIdList.Contains(x.UserId));
        }

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            // A row matches when any of the eight fields contains the term. For example, "ann"
            // matches a GivenName of "Joanna" or an Email containing "ann".
            source = source.Where(x =>
                x.OrgCode.Contains(query.Search) ||
                x.GivenName.Contains(query.Search) ||
                x.FamilyName.Contains(query.Search) ||
                x.Name.Contains(query.Search) ||
                x.UserName.Contains(query.Search) ||
                x.Email.Contains(query.Search) ||
                x.OrgUserName.Contains(query.Search) ||
                x.OrgUserId.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // Free-form predicate parsed by Dynamic LINQ against UserItemDto fields.
            source = source.Where(query.Where);
        }

        if (query.CustomerId.HasValue)
        {
            // Keeps users whose CustomerIds include the requested customer.
            source = source.Where(x => x.CustomerIds.Any(id => id == query.CustomerId.Value));
        }

        return source;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(UserQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(UserQueryDto query, string? format) => throw new NotImplementedException();
}
