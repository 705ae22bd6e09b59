/*
 * Handle for one account product, with access to its product and rate card instances.
 */
namespace BraroLio.Portal.Model.Interface;
public interface IAccountProductInstance : IEntityInstance<AccountProductDataDto, AccountProductItemDto>
{
    IProductInstance Product { get; }
    IRateCardInstance RateCard { get; }
}
