namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The time of use definitions of an org.
/// </summary>
public interface ITimeOfUse : IEntity<ITimeOfUseInstance, TimeOfUseDataDto, TimeOfUseUpdateDto, TimeOfUseQueryDto, TimeOfUseItemDto>
{
}
