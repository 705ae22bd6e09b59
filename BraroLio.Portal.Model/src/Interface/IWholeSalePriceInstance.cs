/*
 * Instance-level wholesale price listing, returning the same query result type as the entity.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IWholeSalePriceInstance : IEntityInstance<WholeSalePriceDataDto, WholeSalePriceUpdateDto>
    {
        Task<QueryResult<WholeSalePriceItemDto>> GetWholesalePricesAsync();
    }
}
