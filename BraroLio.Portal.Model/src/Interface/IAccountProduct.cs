namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The products of an account.
/// </summary>
public interface IAccountProduct : IEntity<IAccountProductInstance, AccountProductDataDto, AccountProductUpdateDto, AccountProductQueryDto, AccountProductItemDto>
{
}
