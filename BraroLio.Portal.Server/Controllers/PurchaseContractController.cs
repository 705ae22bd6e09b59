/*
 * Exposes an org's purchase agreements over HTTP: list, create, read, update and delete, plus a
 * list of products. Each action asks Portal.Create for a service scoped to the one agreements
 * resource and the permission its verb needs, picks the org named in the route, and returns that
 * service's task as it is, so results and failures pass straight through to the caller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Agreements (Portal.Client.Service's PortalPpContractService and PortalPpContractInstanceService):
/// api/org/{org}/PurchaseContract, under the agreements page's resource.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/PurchaseContract")]
public class PurchaseContractController : PortalControllerBase
{
    /// <summary>
    /// All actions share this resource and differ only in permission: Read for both lists and the
    /// single read, then Create, Write or Delete for the changes.
    /// </summary>
    private const string Resource = "/org/pp/agreements";

    [HttpGet]
    public Task<QueryResult<PurchaseContractItemDto>> List(string org, [FromQuery] PurchaseContractQueryDto query) =>
        Portal.Create((Resource, Permission.Read)).Org[org].PurchaseContract.ListAsync(query);

    [HttpPost]
    public Task<PurchaseContractDataDto> Create(string org, PurchaseContractCreateDto item) =>
        Portal.Create((Resource, Permission.Create)).Org[org].PurchaseContract.CreateAsync(item);

    /// <summary>
    /// ASP.NET Core routing ranks the literal Products segment above {contract}. A GET of
    /// .../Products therefore always reaches this action, and an agreement named Products cannot be
    /// read through Get.
    /// </summary>
    [HttpGet("Products")]
    public Task<QueryResult<PpProductItemDto>> Products(string org, [FromQuery] PpProductQueryDto query) =>
        Portal.Create((Resource, Permission.Read)).Org[org].PurchaseContract.ListProductsAsync(query);

    [HttpGet("{contract}")]
    public Task<PurchaseContractDataDto> Get(string org, string contract) =>
        Portal.Create((Resource, Permission.Read)).Org[org].PurchaseContract[contract].DataAsync();

    [HttpPut("{contract}")]
    public Task<PurchaseContractDataDto> Update(string org, string contract, PurchaseContractUpdateDto item) =>
        Portal.Create((Resource, Permission.Write)).Org[org].PurchaseContract[contract].UpdateAsync(item);

    [HttpDelete("{contract}")]
    public Task Delete(string org, string contract) =>
        Portal.Create((Resource, Permission.Delete)).Org[org].PurchaseContract[contract].DeleteAsync();
}
