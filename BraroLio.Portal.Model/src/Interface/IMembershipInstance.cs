namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One membership of a user in a group.
/// </summary>
public interface IMembershipInstance : IEntityInstance<MembershipDataDto, MembershipUpdateDto>
{
}
