/*
 * Lists, creates and deletes an org's purchase swaps through the PurchaseSwap service. Each action
 * fetches it under the swap resource with Read, Create or Delete, and returns the service's task
 * unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Purchase swaps of a tranche (Portal.Client.Service's PortalPpPurchaseSwapService and PortalPpPurchaseSwapInstanceService):
/// api/org/{org}/PurchaseSwap, under the tranches tab's swap resource.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/PurchaseSwap")]
public class PurchaseSwapController : PortalControllerBase
{
    private const string Resource = "/org/pp/purchaseContractPeriod/purchaseSwap";

    [HttpGet]
    public Task<QueryResult<PurchaseSwapItemDto>> List(string org, [FromQuery] PurchaseSwapQueryDto query) =>
        Portal.Create((Resource, Permission.Read)).Org[org].PurchaseSwap.ListAsync(query);

    [HttpPost]
    public Task<PurchaseSwapDataDto> Create(string org, PurchaseSwapCreateDto item) =>
        Portal.Create((Resource, Permission.Create)).Org[org].PurchaseSwap.CreateAsync(item);

    /// <summary>
    /// Swaps are deleted by integer id only. A non-numeric segment matches no action.
    /// </summary>
    [HttpDelete("{id:int}")]
    public Task Delete(string org, int id) =>
        Portal.Create((Resource, Permission.Delete)).Org[org].PurchaseSwap[id].DeleteAsync();
}
