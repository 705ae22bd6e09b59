/*
 * Passes address searches and single lookups to the core address service, on a portal created with
 * no resource or permission.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The address lookup (Portal.Client.Service's PortalAddress): api/core/Address/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/core/address")]
public class AddressController : PortalControllerBase
{
    [HttpGet]
    public Task<QueryResult<AddressItemDto>> List([FromQuery] AddressQueryDto query) => Portal.Create().Core.Address.ListAsync(query);

    /// <summary>
    /// The catch-all parameter takes the rest of the path, slashes included, as one term.
    /// </summary>
    [HttpGet("{**addressTerm}")]
    public Task<AddressDataDto> Get(string addressTerm) => Portal.Create().Core.Address.GetAddress(addressTerm);
}
