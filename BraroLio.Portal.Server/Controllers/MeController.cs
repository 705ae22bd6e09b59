/*
 * Reads and updates the signed-in login through Portal.Me, building the service with no resource
 * pair because both actions act on the caller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The signed-in login (Portal.Client.Service's PortalMe): api/me.
/// </summary>
[ApiController]
[Authorize]
[Route("api/me")]
public class MeController : PortalControllerBase
{
    [HttpGet]
    public Task<LoginDataDto> Get() => Portal.Create().Me.MyDataAsync();

    [HttpPut]
    public Task<LoginDataDto> Put(LoginUpdateDto item) => Portal.Create().Me.UpdateMeAsync(item);
}
