using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using static BraroLio.Portal.Model.Interface.ProgressivePurchasing.ISwapContract;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The contracts a tranche can be swapped against (Portal.Client.Service's PortalPpSwapContractService): api/org/{org}/SwapContract,
/// under the tranches tab's swap resource.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/SwapContract")]
public class SwapContractController : PortalControllerBase
{
    [HttpGet]
    public Task<QueryResult<SwapContractItemDto>> List(string org, [FromQuery] SwapContractQueryDto query) =>
        Portal.Create(("/org/pp/purchaseContractPeriod/purchaseSwap", Permission.Read)).Org[org].SwapContract.ListAsync(query);
}
