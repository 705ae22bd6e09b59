/*
 * Client wrappers for the user-account endpoints under api/org/{org}/UserAccount, built on the
 * shared IHttpClientService. The collection service adds a bulk delete. Indexing it by id yields
 * an instance wrapper that checks the id and makes the per-account update and delete calls.
 */
using Common.Exceptions;
using Common.Interface;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;


public class PortalUserAccountService : ClientEntityService<UserAccountDataDto, UserAccountUpdateDto, UserAccountUpdateDtoValidator, UserAccountUpdateDto,
    UserAccountUpdateDtoValidator, UserAccountQueryDto, UserAccountQueryRequestValidator, UserAccountItemDto>, IUserAccount
{
    public PortalUserAccountService(global::Common.Interfaces.IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {

    }

    public IUserAccountInstance this[string name] => throw new NotImplementedException();
    public IUserAccountInstance this[int id] => new PortalUserAccountInstanceService(_httpClient, _orgCode, id);

    public override string EntityName => "UserAccount";

    /// <summary>
    /// Deletes many accounts in one request by sending the id list as the body of a DELETE to the
    /// bulk route; an empty list is still sent.
    /// </summary>
    public async Task DeleteBulkAsync(List<int> ids)
    {
        await _httpClient.DeleteAsync<List<int>>($"api/org/{_orgCode}/UserAccount/bulk", ids);
    }
}


public class PortalUserAccountInstanceService : IUserAccountInstance
{
    readonly string _orgCode;
    readonly int? _userAccountId;
    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    public PortalUserAccountInstanceService(global::Common.Interfaces.IHttpClientService httpClient, string orgCode, int id)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
        // Ids of zero or below are rejected during construction, so the indexer fails before any
        // request is made; e.g. this[0] throws with the message "Invalid user account id : 0".
        if (id <= 0) throw new AlsalioInvalidReferenceException($"Invalid user account id : {id}", null);
        _userAccountId = id;
    }

    public Task<UserAccountDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public async Task DeleteAsync()
    {
        await _httpClient.DeleteAsync($"api/org/{_orgCode}/UserAccount/{_userAccountId}");
    }

    public async Task<UserAccountDataDto> UpdateAsync(UserAccountUpdateDto item)
    {
        // Sends the update DTO as a PUT body to this account's route and returns the account data
        // from the reply.
        return await _httpClient.PutAsync<UserAccountUpdateDto, UserAccountDataDto>($"api/org/{_orgCode}/UserAccount/{_userAccountId}", item);
    }
}
