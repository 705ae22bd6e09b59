namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The resources of an org (or of the core) that grants give access to.
/// </summary>
public interface IResource : IEntity<IResourceInstance, ResourceDataDto, ResourceUpdateDto, ResourceQueryDto, ResourceItemDto>
{
}
