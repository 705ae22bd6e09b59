/*
 * Routes markets, looked up by market code, to Portal.Core.Market. Signed-in actions pass resource
 * "/core/market" with Create, Read or Write, and the anonymous Info passes no pair.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Markets (Portal.Client.Service's PortalMarket and PortalMarketInstanceService, IService.Core.Market): api/core/market/...
/// </summary>
[ApiController]
[Authorize]
public class MarketsController : PortalControllerBase
{
    private const string Markets = "/core/market";

    [HttpPost("api/core/market")]
    public Task<MarketDataDto> Create(MarketDataCreateDto item) => Portal.Create((Markets, Permission.Create)).Core.Market.CreateAsync(item);

    [HttpGet("api/core/market")]
    public Task<QueryResult<MarketDataItemDto>> List([FromQuery] MarketDataQueryDto query) =>
        Portal.Create((Markets, Permission.Read)).Core.Market.ListAsync(query);

    /// <summary>
    /// Export and Info live under api/org/core/market, so api/core/market/{marketCode} has no
    /// literal segment to compete with. A market coded "info" still reaches Get.
    /// </summary>
    [HttpGet("api/org/core/market/download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] MarketDataQueryDto query, string? format) =>
        Portal.Create((Markets, Permission.Read)).Core.Market.DownLoadAsync(query, format);

    [HttpGet("api/org/core/market/info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Core.Market.Info();

    [HttpGet("api/core/market/{marketCode}")]
    public Task<MarketDataDto> Get(string marketCode) => Portal.Create((Markets, Permission.Read)).Core.Market[marketCode].DataAsync();

    /// <summary>
    /// Updating needs Write, not Create.
    /// </summary>
    [HttpPut("api/core/market/{marketCode}")]
    public Task<MarketDataDto> Update(string marketCode, MarketDataUpdateDto item) =>
        Portal.Create((Markets, Permission.Write)).Core.Market[marketCode].UpdateAsync(item);
}
