/*
 * Client-side wrappers that turn user operations into HTTP calls on org-scoped REST routes through
 * a shared IHttpClientService. PortalUser is the entry point for the user collection, and indexing
 * it by id yields a PortalUserInstance. That instance hands out group and membership wrappers
 * bound to the same client, org code and user id. PortalUserMeInstance builds the same group and
 * membership classes with their two-argument constructors, which set an _isMe flag so their calls
 * go to the /me routes instead of /User/{id}. The instance and sub-collection classes hold only
 * the values passed to their constructors, so each property access creates a fresh wrapper.
 */
using Common.Interface;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;


public class PortalUser : ClientEntityService<UserDataDto, UserUpdateDto, UserUpdateDtoValidator, UserUpdateDto,
    UserUpdateDtoValidator, UserQueryDto, UserQueryRequestValidator, UserItemDto>, IUser
{
    public PortalUser(global::Common.Interfaces.IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {

    }

    public IUserInstance this[string name] => throw new NotImplementedException();
    /// <summary>
    /// Each access builds a new PortalUserInstance that shares this service's HTTP client and org
    /// code; the id is passed on without any check here.
    /// </summary>
    public IUserInstance this[int id] => new PortalUserInstance(_httpClient, _orgCode, id);

    public override string EntityName => "user";

    /// <summary>
    /// Overrides the base listing so that the ExcludeUserIdList entries are appended to the query
    /// before the GET is sent.
    /// </summary>
    public override async Task<QueryResult<UserItemDto>> ListAsync(UserQueryDto? queryRequest)
    {
        // A null request leaves query null, so the ?. calls below add nothing and the URL ends at
        // User/ with no query string.
        var query = queryRequest?.ReadQueryRequest();
        if (queryRequest?.ExcludeUserIdList != null)
        {
            for (int i = 0; i < queryRequest.ExcludeUserIdList.Length; i++)
            {
                // Each excluded id gets its own indexed key, e.g. ids {5, 9} add
                // ExcludeUserIdList[0]=5 and ExcludeUserIdList[1]=9.
                query?.Add($"ExcludeUserIdList[{i}]", queryRequest.ExcludeUserIdList[i].ToString());
            }
        }

        return await _httpClient.GetAsync<QueryResult<UserItemDto>>($"api/org/{_orgCode}/User/{query?.ToQueryString()}");
    }
}


/// <summary>
/// Operations on one user, addressed as api/org/{org}/User/{id}; each call awaits the shared HTTP
/// client and returns its deserialised result without further handling.
/// </summary>
public class PortalUserInstance : IUserInstance
{
    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    readonly string _orgCode;
    readonly int _userId;
    public PortalUserInstance(global::Common.Interfaces.IHttpClientService httpClient, string orgCode, int userId)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _userId = userId;
    }

    public IAudit Audits => throw new NotImplementedException();

    public INotification Notifications => throw new NotImplementedException();

    public ISubscription Subscriptions => throw new NotImplementedException();

    /// <summary>
    /// Memberships and Groups use the three-argument constructors, so _isMe stays false and their
    /// calls target this user's routes.
    /// </summary>
    public IMembership Memberships => new PortalUserInstanceMemberships(_httpClient, _orgCode, _userId);

    public IGroup Groups => new PortalUserInstanceGroups(_httpClient, _orgCode, _userId);

    public async Task<LoginDataDto> ActivateAsync()
    {
        // Activation and deactivation are POSTs with no body, and each returns login data.
        return await _httpClient.PostAsync<LoginDataDto>($"api/org/{_orgCode}/User/{_userId}/Activate");
    }

    public async Task<UserDataDto> UpdateActiveStatusAsync(bool isActive)
    {
        // The command repeats the user id in the body alongside the id already in the route.
        return await _httpClient.PutAsync<Model.Models.Users.UpdateActiveStatusCommand, UserDataDto>($"api/org/{_orgCode}/User/{_userId}/updateActiveStatus", new Model.Models.Users.UpdateActiveStatusCommand() { IsActive = isActive, UserId = _userId });
    }

    public async Task<UserDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<UserDataDto>($"api/org/{_orgCode}/User/{_userId}");
    }

    public async Task<LoginDataDto> DeActivateAsync()
    {
        return await _httpClient.PostAsync<LoginDataDto>($"api/org/{_orgCode}/User/{_userId}/DeActivate");
    }

    public async Task DeleteAsync()
    {
        await _httpClient.DeleteAsync($"api/org/{_orgCode}/User/{_userId}");
    }

    public async Task<UserDataDto> UpdateAsync(UserUpdateDto item)
    {
        return await _httpClient.PutAsync<UserUpdateDto, UserDataDto>($"api/org/{_orgCode}/User/{_userId}", item);
    }

    /// <summary>
    /// Associates records with the user by POSTing the DTO to the /associate route;
    /// DeleteUserAccountsAsync sends the same DTO shape as the body of a DELETE on that route to
    /// remove them.
    /// </summary>
    public async Task CreateUserAccountsAsync(UserAssociateRecordsDto item)
    {
        await _httpClient.PostAsync<UserAssociateRecordsDto>($"api/org/{_orgCode}/User/{_userId}/associate", item);
    }

    public async Task DeleteUserAccountsAsync(UserAssociateRecordsDto item)
    {
        await _httpClient.DeleteAsync<UserAssociateRecordsDto>($"api/org/{_orgCode}/User/{_userId}/associate", item);
    }
}

/// <summary>
/// Lists groups either for a given user or, when built with the two-argument constructor, for the
/// calling user through the /me routes.
/// </summary>
public class PortalUserInstanceGroups : IGroup
{

    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    readonly string _orgCode;
    readonly int _userId;
    /// <summary>
    /// True only after the two-argument constructor, which leaves _userId at 0; ListAsync reads the
    /// flag to choose between the /me route and the per-user route.
    /// </summary>
    readonly bool _isMe;
    public PortalUserInstanceGroups(global::Common.Interfaces.IHttpClientService httpClient, string orgCode, int userId)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _userId = userId;
    }

    public PortalUserInstanceGroups(global::Common.Interfaces.IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _isMe = true;
    }

    public IGroupInstance this[string name] => throw new NotImplementedException();

    public IGroupInstance this[int id] => throw new NotImplementedException();

    public Task<GroupDataDto> CreateAsync(GroupUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(GroupQueryDto query)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(GroupQueryDto query, string format)
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<GroupItemDto>> ListAsync(GroupQueryDto queryRequest)
    {
        var query = queryRequest?.ReadQueryRequest();
        // Both branches build the query string the same way and differ only in the path; a null
        // request adds no query string.
        if (_isMe) return await _httpClient.GetAsync<QueryResult<GroupItemDto>>($"api/org/{_orgCode}/me/groups{query?.ToQueryString()}");
        else return await _httpClient.GetAsync<QueryResult<GroupItemDto>>($"api/org/{_orgCode}/User/{_userId}/groups{query?.ToQueryString()}");
    }

    public async Task<QueryResult<GroupItemDto>> ListAsync()
    {
        // Passes an empty GroupQueryDto rather than null, so ReadQueryRequest is still called on a
        // real object.
        return await ListAsync(new GroupQueryDto());
    }
}

/// <summary>
/// Membership counterpart of the groups class; in me mode it lists through MyMembershipListAsync
/// and rejects indexing by id and creation with InvalidOperationException.
/// </summary>
class PortalUserInstanceMemberships : IMembership
{
    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    readonly string _orgCode;
    readonly int _userId;
    readonly bool _isMe;
    public PortalUserInstanceMemberships(global::Common.Interfaces.IHttpClientService httpClient, string orgCode, int userId)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _userId = userId;
    }

    public PortalUserInstanceMemberships(global::Common.Interfaces.IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        _isMe = true;
    }

    public IMembershipInstance this[string name] => throw new NotImplementedException();

    public IMembershipInstance this[int id] => _isMe == true ? throw new InvalidOperationException() : new MembershipInstance(_httpClient, _orgCode, id);

    public Task<MembershipDataDto> CreateAsync(MembershipUpdateDto item)
    {
        // Creation PUTs to the org-level Membership route, so the route carries no user id even
        // when this wrapper was built for one user.
        return _isMe == true ? throw new InvalidOperationException() : _httpClient.PutAsync<MembershipUpdateDto, MembershipDataDto>($"api/org/{_orgCode}/Membership", item);
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(MembershipQueryDto query, string format)
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<MembershipItemDto>> ListAsync(MembershipQueryDto queryRequest)
    {
        // The query built here is used only on the per-user route; the me route rebuilds its own
        // parameters from queryRequest in MyMembershipListAsync.
        var query = queryRequest?.ReadQueryRequest();
        if (_isMe)
        {
            return await this.MyMembershipListAsync(queryRequest);
        }
        else
        {
            return await _httpClient.GetAsync<QueryResult<MembershipItemDto>>($"api/org/{_orgCode}/User/{_userId}/memberships{query?.ToQueryString()}");
        }
    }

    public async Task<QueryResult<MembershipItemDto>> ListAsync()
    {
        return await ListAsync(new MembershipQueryDto());
    }

    /// <summary>
    /// Builds the /me membership query by hand from a fixed set of fields and drops any field whose
    /// value is null, empty or whitespace.
    /// </summary>
    public async Task<QueryResult<MembershipItemDto>> MyMembershipListAsync(MembershipQueryDto queryRequest)
    {
        var query = new List<KeyValuePair<string, string>>() {
        new KeyValuePair<string, string>("GroupName", queryRequest?.GroupName ?? ""),
        new KeyValuePair<string, string>("OrgUserId", queryRequest?.OrgUserId ?? ""),
        new KeyValuePair<string, string>("OrgUserName", queryRequest?.OrgUserName ?? "")
        };

        // Interpolating a null PageNum yields an empty string, so an unset page number is dropped
        // by the filter below like the other blanks; e.g. PageNum 2 with PageSize unset sends only
        // PageNum=2.
        query.Add(new KeyValuePair<string, string>("PageNum", $"{queryRequest?.PageNum}"));
        query.Add(new KeyValuePair<string, string>("PageSize", $"{queryRequest?.PageSize}"));
        query.Add(new KeyValuePair<string, string>("Search", queryRequest?.Search ?? ""));
        query.Add(new KeyValuePair<string, string>("OrderBy", queryRequest?.OrderBy ?? ""));
        query.Add(new KeyValuePair<string, string>("Where", queryRequest?.Where ?? ""));
        // QueryBuilder URL-encodes the surviving pairs, and its ToQueryString adds the leading "?"
        // or yields an empty string when none survive, so the path below needs no separator.
        var qb = new Microsoft.AspNetCore.Http.Extensions.QueryBuilder(query.Where(i => !string.IsNullOrWhiteSpace(i.Value)));
        return await _httpClient.GetAsync<QueryResult<MembershipItemDto>>($"api/org/{_orgCode}/me/memberships{qb.ToQueryString()}");
    }

    public Task CreateBulkAsync(List<MembershipUpdateDto> items)
    {
        throw new NotImplementedException();
    }
}


/// <summary>
/// Operations on the calling user through the api/org/{org}/me routes; no user id is held or sent.
/// </summary>
public class PortalUserMeInstance : IUserMe
{
    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    readonly string _orgCode;

    public PortalUserMeInstance(global::Common.Interfaces.IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
    }



    /// <summary>
    /// The two-argument constructors put the membership and group wrappers into me mode.
    /// </summary>
    public IMembership Memberships => new PortalUserInstanceMemberships(_httpClient, _orgCode);

    public IGroup Groups => new PortalUserInstanceGroups(_httpClient, _orgCode);

    public IAudit Audits => throw new NotImplementedException();

    public INotification Notifications => throw new NotImplementedException();

    public ISubscription Subscriptions => throw new NotImplementedException();

    public async Task<string?> CreateAvatar(string encodedByteArray)
    {
        // Sends the encoded avatar string as the POST body and returns the server's string reply.
        return await _httpClient.PostAsync<string, string>($"api/org/{_orgCode}/me/CreateAvatar", encodedByteArray);
    }

    public async Task<UserDataDto?> DataAsync()
    {
        return await _httpClient.GetAsync<UserDataDto>($"api/org/{_orgCode}/me");
    }


    public async Task<UserDataDto?> UpdateAsync(UserUpdateDto item)
    {
        return await _httpClient.PutAsync<UserUpdateDto, UserDataDto>($"api/org/{_orgCode}/me", item);
    }
}
