/*
 * Purchase group user entity with bulk create from data DTOs, plus listing and deleting users
 * within a purchase group identified by its integer id.
 */
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

public interface IPurchaseGroupUser : IEntity<IPurchaseGroupUserInstance, PurchaseGroupUserDataDto, PurchaseGroupUserUpdateDto, PurchaseGroupUserQueryDto, PurchaseGroupUserItemDto>
{
    Task CreateBulkAsync(List<PurchaseGroupUserDataDto> userDataDtos);
    Task<QueryResult<UserItemDto>> GetUsersAsync(int purchaseGroupId, UserQueryDto userQuery);
    Task DeleteUser(int purchaseGroupId, int userId);
}
