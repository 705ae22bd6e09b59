/*
 * Grants entity with bulk create from update DTOs and bulk delete by integer ids. Each grant
 * instance exposes its group and resource.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IGrant: IEntity<IGrantInstance, GrantDataDto, GrantUpdateDto, GrantQueryDto, GrantItemDto>
    {
        Task CreateBulkAsync(List<GrantUpdateDto> items);

        Task DeleteBulkAsync(List<int> items);
    }

    public interface IGrantInstance : IEntityInstance<GrantDataDto, GrantUpdateDto>
    {
        IGroupInstance Group { get; }
        IResourceInstance Resource { get; }
    }
}
