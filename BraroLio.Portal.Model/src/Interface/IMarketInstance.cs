namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One market.
/// </summary>
public interface IMarketInstance : IEntityInstance<MarketDataDto, MarketDataUpdateDto>
{
}
