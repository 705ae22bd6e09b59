namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The options of an org or account.
/// </summary>
public interface IOption : IEntity<IEntityInstance<OptionDataDto, OptionUpdateDto>, OptionDataDto, OptionUpdateDto, OptionQueryDto, OptionItemDto>
{
}
