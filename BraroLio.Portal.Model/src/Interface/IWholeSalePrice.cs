/*
 * Wholesale price entity that adds a parameterless listing of wholesale prices as a query result.
 */
namespace BraroLio.Portal.Model.Interface;

public interface IWholeSalePrice : IEntity<IWholeSalePriceInstance, WholeSalePriceDataDto, WholeSalePriceUpdateDto, WholeSalePriceQueryDto, WholeSalePriceItemDto>
{
    Task<QueryResult<WholeSalePriceItemDto>> GetWholesalePricesAsync();
}
