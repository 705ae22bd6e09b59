/*
 * Returns progressive-purchasing dashboard items for an org, passing the bound query straight to
 * Org[org].PpDashboard with no resource pair given to Portal.Create.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The progressive-purchasing dashboard (Portal.Client.Service's PortalPpDashboard): api/org/{org}/Dashboard.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Dashboard")]
public class PpDashboardController : PortalControllerBase
{
    [HttpGet]
    public Task<QueryResult<PpDashboardItemDto>> List(string org, [FromQuery] PpDashboardQueryDto query) =>
        Portal.Create().Org[org].PpDashboard.ListAsync(query);
}
