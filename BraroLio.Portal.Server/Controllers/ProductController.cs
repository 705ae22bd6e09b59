/*
 * Routes progressive-purchasing products and their periods, whose routes name no org, to
 * Portal.Core.PpProduct and Portal.Core.PpProductPeriod. Signed-in actions pass resource Products
 * or Periods with the permission each needs: Create to add, Read to list, export or read, Write to
 * update or suspend, and Delete to remove. Both Info actions pass no pair. Products are addressed
 * by numeric id and periods by code, except that suspending a period takes its numeric id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Progressive-purchasing products and their periods (Portal.Client.Service's PortalPpProduct, PortalPpProductInstanceService,
/// PortalProductPeriodService and PortalProductPeriodInstanceService, IService.Core.PpProduct/PpProductPeriod).
/// </summary>
[ApiController]
[Authorize]
public class ProductController : PortalControllerBase
{
    /// <summary>
    /// Each name is passed with a permission to Portal.Create; the product routes use the first and
    /// the period routes the second.
    /// </summary>
    private const string Products = "/core/product";
    private const string Periods = "/core/productPeriod";

    [HttpPost("api/core/product")]
    public Task<PpProductDataDto> Create(PpProductUpdateDto item) => Portal.Create((Products, Permission.Create)).Core.PpProduct.CreateAsync(item);

    [HttpGet("api/core/product")]
    public Task<QueryResult<PpProductItemDto>> List([FromQuery] PpProductQueryDto query) =>
        Portal.Create((Products, Permission.Read)).Core.PpProduct.ListAsync(query);

    /// <summary>
    /// Product export and Info sit under api/org/core/product, apart from the other product routes,
    /// while the period ones stay under api/core/productPeriod.
    /// </summary>
    [HttpGet("api/org/core/product/download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] PpProductQueryDto query, string? format) =>
        Portal.Create((Products, Permission.Read)).Core.PpProduct.DownLoadAsync(query, format);

    [HttpGet("api/org/core/product/info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Core.PpProduct.Info();

    [HttpGet("api/core/product/{productId:int}")]
    public Task<PpProductDataDto> Get(int productId) => Portal.Create((Products, Permission.Read)).Core.PpProduct[productId].DataAsync();

    [HttpPut("api/core/product/{productId:int}")]
    public Task<PpProductDataDto> Update(int productId, PpProductUpdateDto item) =>
        Portal.Create((Products, Permission.Write)).Core.PpProduct[productId].UpdateAsync(item);

    [HttpDelete("api/core/product/{productId:int}")]
    public Task Delete(int productId) => Portal.Create((Products, Permission.Delete)).Core.PpProduct[productId].DeleteAsync();

    /// <summary>
    /// The body is a bare JSON true or false, read with [FromBody] and handed on as isSuspend.
    /// </summary>
    [HttpPut("api/core/product/{productId:int}/suspend")]
    public Task<PpProductDataDto> Suspend(int productId, [FromBody] bool isSuspend) =>
        Portal.Create((Products, Permission.Write)).Core.PpProduct[productId].SuspendProductAsync(isSuspend);

    [HttpPost("api/core/productPeriod")]
    public Task<PpProductPeriodDataDto> CreatePeriod(PpProductPeriodCreateDto item) =>
        Portal.Create((Periods, Permission.Create)).Core.PpProductPeriod.CreateAsync(item);

    [HttpGet("api/core/productPeriod")]
    public Task<QueryResult<PpProductPeriodItemDto>> ListPeriods([FromQuery] PpProductPeriodQueryDto query) =>
        Portal.Create((Periods, Permission.Read)).Core.PpProductPeriod.ListAsync(query);

    [HttpGet("api/core/productPeriod/download")]
    public Task<PortalFileDataDto> DownLoadPeriods([FromQuery] PpProductPeriodQueryDto query, string? format) =>
        Portal.Create((Periods, Permission.Read)).Core.PpProductPeriod.DownLoadAsync(query, format);

    [HttpGet("api/core/productPeriod/info")]
    [AllowAnonymous]
    public MetaData PeriodInfo() => Portal.Create().Core.PpProductPeriod.Info();

    /// <summary>
    /// Period codes are strings, so for GET the literal segments win:
    /// api/core/productPeriod/download and api/core/productPeriod/info reach their own actions. A
    /// period coded "info" cannot be read through GetPeriod.
    /// </summary>
    [HttpGet("api/core/productPeriod/{productPeriodCode}")]
    public Task<PpProductPeriodDataDto> GetPeriod(string productPeriodCode) =>
        Portal.Create((Periods, Permission.Read)).Core.PpProductPeriod[productPeriodCode].DataAsync();

    [HttpPut("api/core/productPeriod/{productPeriodCode}")]
    public Task<PpProductPeriodDataDto> UpdatePeriod(string productPeriodCode, PpProductPeriodUpdateDto item) =>
        Portal.Create((Periods, Permission.Write)).Core.PpProductPeriod[productPeriodCode].UpdateAsync(item);

    [HttpDelete("api/core/productPeriod/{productPeriodCode}")]
    public Task DeletePeriod(string productPeriodCode) =>
        Portal.Create((Periods, Permission.Delete)).Core.PpProductPeriod[productPeriodCode].DeleteAsync();

    /// <summary>
    /// The market data is read with Read on the period resource, not on "/core/market".
    /// </summary>
    [HttpGet("api/core/productPeriod/{productPeriodCode}/market")]
    public Task<PpProductPeriodMarketDto> PeriodMarket(string productPeriodCode) =>
        Portal.Create((Periods, Permission.Read)).Core.PpProductPeriod[productPeriodCode].GetMarketDataAsync();

    /// <summary>
    /// Suspending addresses a period by its numeric id while the other period routes take its code,
    /// so the two forms reach different PpProductPeriod indexers. A PUT to {code}/suspend with a
    /// non-numeric code matches no route.
    /// </summary>
    [HttpPut("api/core/productPeriod/{productPeriodId:int}/suspend")]
    public Task<PpProductPeriodDataDto> SuspendPeriod(int productPeriodId, [FromBody] bool isSuspend) =>
        Portal.Create((Periods, Permission.Write)).Core.PpProductPeriod[productPeriodId].SuspendProductPeriodAsync(isSuspend);
}
