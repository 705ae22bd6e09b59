namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The break sets of an org.
/// </summary>
public interface IBreakSet : IEntity<IBreakSetInstance, BreakSetDataDto, BreakSetUpdateDto, BreakSetQueryDto, BreakSetItemDto>
{
}
