/*
 * Lists, creates and email-verifies Login records through a shared InternalContext. ListAsync
 * checks permissions and validates the query. It then narrows Login entities by organisation,
 * projects them to LoginItemDto and filters the projection. Finally it counts, sorts and pages the
 * results. Reads use a no-tracking query built once per service, while VerifyEmailLink loads a
 * tracked entity so that its change can be saved.
 */
#region using
using System.Linq.Dynamic.Core;
using FluentValidation;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;
using Extensions = BraroLio.Portal.Service.ExtensionMethods.Extensions;
#endregion

namespace BraroLio.Portal.Service.CoreServices;
/// <summary>
///     LoginService 
/// </summary>
public class LoginService : ILogin
{
    /// <summary>
    ///     Meta data about the Login entity
    /// </summary>
    private static readonly MetaData _metaData = new()
    {
        EntityName = nameof(Login), 
    };

    private readonly InternalContext _internalContext;
    private readonly IQueryable<Login> _logins;

    internal LoginService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        // Built once and reused by every list call, this query loads each login's users and their
        // organisations. It is no-tracking, so it serves reads only and changes to its results are
        // never saved.
        _logins = _internalContext.CoreRepo.Logins.Items
            .Include(x => x.Users)
            .ThenInclude(x => x.Org)
            .AsNoTracking();
    }

    /// <summary>
    ///     Return an instance of ILoginInstance class based on the passed parameter.
    /// </summary>
    /// <param name="name">Provided parameter can be a unique string identifier of Login </param>
    /// <returns></returns>
    public ILoginInstance this[string name] => new LoginInstanceService(name, _internalContext);

    /// <summary>
    ///     Return an instance of ILoginInstance class based on the passed parameter.
    /// </summary>
    /// <param name="id">Passed parameter can be the Login identifier </param>
    /// <returns></returns>
    public ILoginInstance this[int id] => new LoginInstanceService(id, _internalContext);



    /// <summary>
    ///     Return an instance of IMe class 
    /// </summary>
    public IMe Me => new Me(_internalContext);

    /// <summary>
    ///     Creates an instance of Login using the information passed into the method
    /// </summary>
    /// <param name="item">Information to create the Login</param>
    /// <returns></returns>

    public async Task<LoginDataDto> CreateAsync(LoginUpdateDto item)
    {
        _internalContext.ValidatePermissions();
        await new LoginUpdateDtoValidator().ValidateAndThrowAsync(item);
        var login = item.ApplyTo(new Login());
        _internalContext.CoreRepo.Logins.Add(login);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Saving assigns the new LoginId, and the login is then read back through the id indexer
        // so the caller gets the full data view rather than the raw entity.
        return await this[login.LoginId].DataAsync();
    }
    /// <summary>
    ///     Returns the meta-data about the object as applicable.
    /// </summary>
    /// <returns></returns>
    public MetaData Info() => _metaData;

    /// <summary>
    ///     Returns a list of Logins as per the query filter passed in
    /// </summary>
    /// <param name="queryRequest">Select a subset of the list to return</param>
    public async Task<QueryResult<LoginItemDto>> ListAsync(LoginQueryDto queryRequest)
    {
        // A null request is treated as a default query, so the page settings and filters below
        // always have an object to read.
        queryRequest ??= new LoginQueryDto();

        var result = new QueryResult<LoginItemDto>
        {
            PageSize = queryRequest.PageSize, PageNum = queryRequest.PageNum
        };
        _internalContext.ValidatePermissions();
        // Download requests are checked by their own validator, so their limits can differ from
        // those of normal paged queries.
        if (queryRequest.IsDownLoad())
            new LoginDownLoadQueryValidator().ValidateAndThrow(queryRequest);
        else
            new LoginQueryDtoValidator().ValidateAndThrow(queryRequest);

        var source = LoginItemDto.Select(ApplyPreSelectFilter(_logins, queryRequest));

        var filtered = ApplyFilter(source, queryRequest);
        // NoCount skips the count query and leaves TotalCount unset. CountOnly returns before
        // sorting and paging, so Items is not filled.
        if (!queryRequest.NoCount) result.TotalCount = await filtered.GetCountAsync();
        if (queryRequest.CountOnly) return result;
        IOrderedQueryable<LoginItemDto> orderBy;

        // Without an explicit order, logins sort by family name, then given name, then LoginId, so
        // logins with equal names still keep a fixed place across pages.
        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            orderBy = filtered
                .OrderBy(x => x.FamilyName)
                .ThenBy(x => x.GivenName)
                .ThenBy(x => x.LoginId);
        else
            orderBy = filtered.OrderBy(queryRequest.OrderBy);


        // The skip and take counts come from the PageSize and PageNum copied into the result at
        // the start.
        var paging = orderBy
            .Skip(result.Skip())
            .Take(result.Take());


        result.Items = await paging.GetListAsync();
        return result;
    }

    /// <summary>
    ///     Returns a list of Logins
    /// </summary>

    public async Task<QueryResult<LoginItemDto>> ListAsync()
    {
        return await ListAsync(new LoginQueryDto());
    }



    internal static IQueryable<Login> ApplyPreSelectFilter(IQueryable<Login> source, LoginQueryDto query)
    {
        var result = source;
        if (query.OrgCode != null)
        {
            // A null OrgCode applies no organisation filter. An OrgCode equal to string.Empty
            // selects logins with no users. Any other value keeps logins with a user in that exact
            // organisation.
            result = query.OrgCode == string.Empty 
                ? result.Where(x => x.Users.Count == 0) 
                : result.Where(x => x.Users.Any(y => y.Org.OrgCode == query.OrgCode));
        }
            
        if (!string.IsNullOrEmpty(query.Search))
        {
            // Search narrows by organisation code only if at least one login matches. Otherwise
            // the set stays as it was. Because ApplyFilter then also requires Search in a login
            // field, a match on org code "ACME" further requires "ACME" in the email, a name or an
            // identifier.
            var preResult = result.Where(x => x.Users.Any(y => y.Org.OrgCode.Contains(query.Search)));
            if (preResult != null && preResult.Count()>0)
                result = preResult;

        }
        return result;
    }

    internal static IQueryable<LoginItemDto> ApplyFilter(IQueryable<LoginItemDto> source, LoginQueryDto query)
    {
        var result = source;

        
        if (!string.IsNullOrWhiteSpace(query.Email)) result = result.Where(login => login.Email.StartsWith(query.Email));
        if (!string.IsNullOrWhiteSpace(query.Mobile)) result = result.Where(login => login.Mobile != null && login.Mobile.StartsWith(query.Mobile));

        if (!string.IsNullOrWhiteSpace(query.Role)) result = result.Where(login => login.Role == query.Role);
        // The null check above means GetValueOrDefault yields the requested flag, so only logins
        // with that exact flag value remain.
        if (query.IsAlsalioAdmin != null) result = result.Where(login => login.IsAlsalioAdmin == query.IsAlsalioAdmin.GetValueOrDefault());
        if (query.IsAlsalioOwner != null) result = result.Where(login => login.IsAlsalioOwner == query.IsAlsalioOwner.GetValueOrDefault());
        // An empty or null status list applies no filter. Otherwise a login's status must be one
        // of the listed values.
        if (query.LoginStatus?.Count > 0) result = result.Where(login => query.LoginStatus.Contains(login.Status));
        if (!string.IsNullOrWhiteSpace(query.Search))
            result = result.Where(login =>
                login.Email.Contains(query.Search) ||
                login.UserName.Contains(query.Search) ||
                login.UserIdentifier.Contains(query.Search) ||
                login.Name.Contains(query.Search) ||
                login.FamilyName.Contains(query.Search) ||
                login.GivenName.Contains(query.Search));

        if (!string.IsNullOrWhiteSpace(query.Where))
            result = result.Where(query.Where); // See https://dynamic-linq.net/expression-language
        return result;
    }

    public async Task<bool> VerifyEmailLink(string code)
    {
        // Entities are read from the tracked set rather than from _logins, so setting
        // EmailVerified below is persisted by SaveChangesAsync.
        var login = await _internalContext.CoreRepo.Logins.Items.Where(x => x.EmailVerificationCode == code)
            .FirstOrDefaultAsync();
        if (login == null) return false;
        // A login that is already verified reports success again without checking its age or
        // saving.
        if (login.EmailVerified) return true;

        if (login.Email == string.Empty) return false;
        // Links expire 24 hours after EmailVerificationSent. For example, a link sent 25 hours ago
        // gives false. A missing send time counts as now, giving zero hours elapsed, so the link
        // passes.
        if ((DateTime.UtcNow.Subtract(login.EmailVerificationSent ?? DateTime.UtcNow)).TotalHours >= 24) return false;
        login.EmailVerified = true;
        await _internalContext.CoreRepo.SaveChangesAsync();
        return true;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(LoginQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(LoginQueryDto query, string? format) => throw new NotImplementedException();
}
