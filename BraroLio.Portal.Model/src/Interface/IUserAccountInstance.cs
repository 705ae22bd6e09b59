namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One link between a user and an account.
/// </summary>
public interface IUserAccountInstance : IEntityInstance<UserAccountDataDto, UserAccountUpdateDto>
{
}
