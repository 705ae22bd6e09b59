/*
 * Lists, updates and deletes the account links of an org's users, singly or in bulk. Every action
 * goes through the UserAccount service under /org/user. Even deletes ask only for Write, so this
 * controller never requests Delete.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The accounts an org's users are given access to (Portal.Client.Service's PortalUserAccountService and
/// PortalUserAccountInstanceService): api/org/{org}/UserAccount/..., on resource "/org/user" as the
/// customer access tab asks.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/UserAccount")]
public class UserAccountController : PortalControllerBase
{
    private IUserAccount UserAccounts(string org, Permission permission) => Portal.Create(("/org/user", permission)).Org[org].UserAccount;

    [HttpGet]
    public Task<QueryResult<UserAccountItemDto>> List(string org, [FromQuery] UserAccountQueryDto query) =>
        UserAccounts(org, Permission.Read).ListAsync(query);

    /// <summary>
    /// The literal bulk segment cannot clash with the int-constrained id routes. The ids come in
    /// the request body of a DELETE.
    /// </summary>
    [HttpDelete("bulk")]
    public Task DeleteBulk(string org, List<int> ids) => UserAccounts(org, Permission.Write).DeleteBulkAsync(ids);

    [HttpPut("{userAccountId:int}")]
    public Task<UserAccountDataDto> Update(string org, int userAccountId, UserAccountUpdateDto item) =>
        UserAccounts(org, Permission.Write)[userAccountId].UpdateAsync(item);

    /// <summary>
    /// The single delete uses Write, the same as DeleteBulk, not Delete.
    /// </summary>
    [HttpDelete("{userAccountId:int}")]
    public Task Delete(string org, int userAccountId) => UserAccounts(org, Permission.Write)[userAccountId].DeleteAsync();
}
