namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The invitations of an org; an invitation is picked by its token.
/// </summary>
public interface IInvitation : IEntity<IInvitationInstance, InvitationDataDto, InvitationCreateDto, InvitationQueryDto, InvitationItemDto>
{
}
