namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The interactions of an org, account or invoice.
/// </summary>
public interface IInteraction : IEntity<IEntityInstance<InteractionDataDto, InteractionUpdateDto>, InteractionDataDto, InteractionUpdateDto, InteractionQueryDto, InteractionItemDto>
{
}
