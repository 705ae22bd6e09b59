namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The groups of an org; users get access to resources through a group's grants.
/// </summary>
public interface IGroup : IEntity<IGroupInstance, GroupDataDto, GroupUpdateDto, GroupQueryDto, GroupItemDto>
{
}
