/*
 * Lists and creates markets against the core API, building on ClientEntityService with "core"
 * passed to its constructor, and hands out per-market clients by market code. The string indexer
 * builds a new PortalMarketInstanceService on each access, sharing this object's HTTP client. Each
 * of those instances holds only the market code.
 */
using Common.Interfaces;
using System.Threading.Tasks;
using System;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalMarket : ClientEntityService<
    MarketDataDto, MarketDataCreateDto, MarketDataCreateDtoValidator,
    MarketDataUpdateDto, MarketDataUpdateDtoValidator,
    MarketDataQueryDto, MarketDataQueryRequestValidator, MarketDataItemDto>, IMarket
{
    public PortalMarket(IHttpClientService httpClient) : base(httpClient, "core")
    {

    }

    public IMarketInstance this[string marketCode] => new PortalMarketInstanceService(_httpClient, marketCode);

    public IMarketInstance this[int id] => throw new NotImplementedException();
    
    public override async Task<MarketDataDto> CreateAsync(MarketDataCreateDto item)
    {
        return await _httpClient.PostAsync<MarketDataCreateDto, MarketDataDto>(
            $"/api/core/market", item);
    }

    public override async Task<QueryResult<MarketDataItemDto>> ListAsync(MarketDataQueryDto? queryRequest)
    {
        // With a null request the query stays null and the interpolation appends nothing, so the
        // plain market list URL is requested.
        var query = queryRequest?.ReadQueryRequest()?.ToQueryString();

        return await _httpClient.GetAsync<QueryResult<MarketDataItemDto>>(
            $"/api/core/market{query}");
    }

    public override string EntityName => "market";

    public Task<bool> VerifyEmailLink(string code)
    {
        throw new NotImplementedException();
    }
}
