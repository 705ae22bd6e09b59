using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The signed-in login (003's PortalMe): api/me.
/// </summary>
[ApiController]
[Authorize]
[Route("api/me")]
public class MeController(PortalServiceFactory factory) : ControllerBase
{
    [HttpGet]
    public Task<LoginDataDto> Get() => factory.Create().Me.MyDataAsync();

    [HttpPut]
    public Task<LoginDataDto> Put(LoginUpdateDto item) => factory.Create().Me.UpdateMeAsync(item);
}
