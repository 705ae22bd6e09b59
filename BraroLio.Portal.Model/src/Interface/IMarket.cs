namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The markets of the core, picked by market code.
/// </summary>
public interface IMarket : IEntity<IMarketInstance, MarketDataDto, MarketDataCreateDto, MarketDataQueryDto, MarketDataItemDto>
{
}
