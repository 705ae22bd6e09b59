using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The market's current wholesale prices (Portal.Client.Service's PortalWholeSalePriceService and
/// PortalWholeSalePriceInstanceService): api/market/currentprices and api/org/{org}/wholesaleprice/...
/// </summary>
[ApiController]
[Authorize]
public class MarketController : PortalControllerBase
{
    /// <summary>
    /// The route names no org; the prices are the market's, read through the caller's last (else first) org.
    /// </summary>
    [HttpGet("api/market/currentprices")]
    public async Task<QueryResult<WholeSalePriceItemDto>> CurrentPrices()
    {
        var service = Portal.Create();
        var me = await service.Me.MyDataAsync();
        var org = me.Orgs.Any(x => x.OrgCode == me.LastOrg) ? me.LastOrg : me.Orgs.Select(x => x.OrgCode).FirstOrDefault()
                  ?? throw new AlsalioAccessDeniedException();
        return await service.Org[org].WholeSalePrice.GetWholesalePricesAsync();
    }

    [HttpGet("api/org/{org}/wholesaleprice")]
    public Task<QueryResult<WholeSalePriceItemDto>> List(string org, [FromQuery] WholeSalePriceQueryDto query) =>
        Portal.Create().Org[org].WholeSalePrice.ListAsync(query);

    [HttpGet("api/org/{org}/wholesaleprice/download")]
    public Task<PortalFileDataDto> Download(string org, [FromQuery] WholeSalePriceQueryDto query, string? format) =>
        Portal.Create().Org[org].WholeSalePrice.DownLoadAsync(query, format);

    [HttpGet("api/org/{org}/wholesaleprice/info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Portal.Create().Org[org].WholeSalePrice.Info();
}
