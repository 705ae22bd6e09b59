using Dapper;
using Microsoft.Extensions.Caching.Memory;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Service.Cache;
using BraroLio.Portal.Service.Consts;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// The market's current regional wholesale prices (RRP): the latest trading price of each region from
/// the market database (IEmms) since the start of today, kept in the cache for one five-minute
/// dispatch interval. The prices are the market's, the same for every org and every instance.
/// </summary>
public class WholeSalePriceService(InternalContext internalContext) : IWholeSalePrice, IWholeSalePriceInstance
{
    public IWholeSalePriceInstance this[string name] => this;
    public IWholeSalePriceInstance this[int id] => this;

    public async Task<QueryResult<WholeSalePriceItemDto>> GetWholesalePricesAsync()
    {
        var cache = internalContext.GetService<ICacheManager>();
        var prices = await cache.GetAsync<List<WholeSalePriceItemDto>>(CacheKey.WholeSaleRRP_CacheKey);
        if (prices is not { Count: > 0 })
        {
            using var market = internalContext.GetService<IEmms>();
            using var reader = market.GetTradingPriceData(DateTime.Today);
            prices = reader.Parse<TradingPrice>()
                .GroupBy(x => x.RegionId)
                .Select(g => (WholeSalePriceItemDto)g.OrderBy(x => x.SettlementDate).ThenBy(x => x.RunNo).Last())
                .OrderBy(x => x.RegionId).ToList();
            // An empty answer is not kept, so prices the market publishes later show at once.
            if (prices.Count > 0)
                await cache.SetAsync(CacheKey.WholeSaleRRP_CacheKey, prices,
                    new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(5)));
        }
        return QueryResult<WholeSalePriceItemDto>.Success(prices, 1, prices.Count, prices.Count);
    }

    public Task<QueryResult<WholeSalePriceItemDto>> ListAsync() => GetWholesalePricesAsync();
    public Task<QueryResult<WholeSalePriceItemDto>> ListAsync(WholeSalePriceQueryDto queryRequest) => GetWholesalePricesAsync();
    public MetaData Info() => new() { EntityName = "WholeSalePrice" };

    public Task<WholeSalePriceDataDto> CreateAsync(WholeSalePriceUpdateDto item) => throw new NotSupportedException();
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotSupportedException();
    public Task<PortalFileDataDto> DownLoadAsync(WholeSalePriceQueryDto query) => throw new NotSupportedException();
    public Task<PortalFileDataDto> DownLoadAsync(WholeSalePriceQueryDto query, string? format) => throw new NotSupportedException();
    public Task<WholeSalePriceDataDto> DataAsync() => throw new NotSupportedException();
    public Task<WholeSalePriceDataDto> UpdateAsync(WholeSalePriceUpdateDto item) => throw new NotSupportedException();
    public Task DeleteAsync() => throw new NotSupportedException();
}
