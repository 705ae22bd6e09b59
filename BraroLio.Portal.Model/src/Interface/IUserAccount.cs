/*
 * User account entity that adds bulk deletion by a list of ids.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IUserAccount : IEntity<IUserAccountInstance, UserAccountDataDto, UserAccountUpdateDto, UserAccountQueryDto, UserAccountItemDto>
    {
        Task DeleteBulkAsync(List<int> ids);
    }
}
