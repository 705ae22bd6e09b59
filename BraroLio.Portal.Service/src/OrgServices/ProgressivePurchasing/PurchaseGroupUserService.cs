/*
 * Manages which users belong to a purchase group in the current org. CreateBulkAsync adds
 * membership rows in a single save, and DeleteUser removes one row by group and user.
 * GetUsersAsync gathers a group's member ids and passes them to UserService, so its listing,
 * filtering and paging apply to just those users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class PurchaseGroupUserService : IPurchaseGroupUser
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Created with the same context, so user listing shares this service's org and login.
    /// </summary>
    private readonly UserService _userService;

    public PurchaseGroupUserService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        _userService = new UserService(_internalContext);
    }

    public async Task CreateBulkAsync(List<PurchaseGroupUserDataDto> userDataDtos)
    {
        _internalContext.ValidatePermissions();

        // Permissions are checked even for an empty list, which then returns without touching the
        // database.
        if (userDataDtos.Count == 0)
        {
            return;
        }

        // The DTO's UserId becomes PurchaseGroupUserId, and the creator and org come from the
        // current login and org, not from the input.
        var data = userDataDtos.Select(x => new PurchaseGroupUser
        {
            CreatedBy = _internalContext.EntityLogin.LoginId,
            PurchaseGroupId = x.PurchaseGroupId,
            PurchaseGroupUserId = x.UserId,
            OrgId = _internalContext.EntityOrg.OrgId
        }).ToArray();

        _internalContext.CoreRepo.PurchaseGroupUsers.AddRange(data);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task DeleteUser(int purchaseGroupId, int userId)
    {
        var orgId = _internalContext.EntityOrg.OrgId;
        // The org condition keeps a matching group and user pair in another org from being
        // removed.
        var purchaseGroupUser = await _internalContext.CoreRepo.PurchaseGroupUsers.Items.FirstOrDefaultAsync(x => x.PurchaseGroupUserId == userId && x.PurchaseGroupId == purchaseGroupId && x.OrgId == orgId);
        // A missing row is not an error, so repeating a delete has no effect.
        if (purchaseGroupUser == null)
        {
            return;
        }

        _internalContext.CoreRepo.PurchaseGroupUsers.Delete(purchaseGroupUser);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<QueryResult<UserItemDto>> GetUsersAsync(int purchaseGroupId,
        UserQueryDto? userQueryDto)
    {
        var result = new QueryResult<UserItemDto>();

        var orgId = _internalContext.EntityOrg.OrgId;
        var purchaseGroupsUsersList = await _internalContext.CoreRepo.PurchaseGroupUsers.Items
            .Where(x => x.PurchaseGroupId == purchaseGroupId && x.OrgId == orgId)
            .Select(x => x.PurchaseGroupUserId)
            .ToArrayAsync();

        // When the group has no members, an empty default result is returned and UserService is
        // never queried.
        if (purchaseGroupsUsersList.Length == 0)
        {
            return result;
        }

        userQueryDto ??= new UserQueryDto();
        // This overwrites any UserIdList the caller set, and the change stays on the caller's DTO
        // object.
        userQueryDto.UserIdList = purchaseGroupsUsersList;
        result = await _userService.ListAsync(userQueryDto);

        return result;
    }

    public IPurchaseGroupUserInstance this[string name] => throw new NotImplementedException();
    public IPurchaseGroupUserInstance this[int id] => throw new NotImplementedException();
    public Task<PurchaseGroupUserDataDto> CreateAsync(PurchaseGroupUserUpdateDto item) => throw new NotImplementedException();
    public Task<QueryResult<PurchaseGroupUserItemDto>> ListAsync() => throw new NotImplementedException();
    public Task<QueryResult<PurchaseGroupUserItemDto>> ListAsync(PurchaseGroupUserQueryDto queryRequest) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseGroupUserQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseGroupUserQueryDto query, string? format) => throw new NotImplementedException();
    /// <summary>
    /// The metadata only names the membership entity type.
    /// </summary>
    public MetaData Info() => new() { EntityName = nameof(PurchaseGroupUser) };
}
