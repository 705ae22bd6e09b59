/*
 * Routes the portal's logins, whose routes name no org, to Portal.Core.Login. Each signed-in
 * action passes resource "/core/logins" with Read, Create or Write. Listing sits under
 * api/core/login, while creating, exporting and Info sit under api/org/core/login. The per-login
 * routes take a numeric id.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The portal's logins (Portal.Client.Service's PortalLogin and PortalLoginInstanceService, IService.Core.Login): api/core/login/...
/// </summary>
[ApiController]
[Authorize]
public class LoginController : PortalControllerBase
{
    private const string Logins = "/core/logins";

    [HttpGet("api/core/login")]
    public Task<QueryResult<LoginItemDto>> List([FromQuery] LoginQueryDto query) =>
        Portal.Create((Logins, Permission.Read)).Core.Login.ListAsync(query);

    [HttpPost("api/org/core/login")]
    public Task<LoginDataDto> Create(LoginUpdateDto item) => Portal.Create((Logins, Permission.Create)).Core.Login.CreateAsync(item);

    [HttpGet("api/org/core/login/download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] LoginQueryDto query, string? format) =>
        Portal.Create((Logins, Permission.Read)).Core.Login.DownLoadAsync(query, format);

    /// <summary>
    /// Info, like VerifyEmailLink, passes no resource pair to Portal.Create and answers without
    /// sign-in.
    /// </summary>
    [HttpGet("api/org/core/login/info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Core.Login.Info();

    // The link e-mailed to verify an address (LoginExtensions.SendVerificationCodes) is opened before
    // sign-in. The code is Base64: a "/" in it reaches the route still escaped.
    [HttpGet("api/core/login/verify/{code}")]
    [AllowAnonymous]
    public Task<bool> VerifyEmailLink(string code) => Portal.Create().Core.Login.VerifyEmailLink(Uri.UnescapeDataString(code));

    [HttpGet("api/core/login/{loginId:int}")]
    public Task<LoginDataDto> Get(int loginId) => Portal.Create((Logins, Permission.Read)).Core.Login[loginId].DataAsync();

    [HttpPut("api/core/login/{loginId:int}")]
    public Task<LoginDataDto> Update(int loginId, LoginUpdateDto item) =>
        Portal.Create((Logins, Permission.Write)).Core.Login[loginId].UpdateAsync(item);

    /// <summary>
    /// Activating and deactivating a login need Write, the same as updating it, and both answer
    /// with a LoginDataDto.
    /// </summary>
    [HttpPost("api/core/login/{loginId:int}/Activate")]
    public Task<LoginDataDto> Activate(int loginId) => Portal.Create((Logins, Permission.Write)).Core.Login[loginId].ActivateAsync();

    [HttpPost("api/core/login/{loginId:int}/Deactivate")]
    public Task<LoginDataDto> Deactivate(int loginId) => Portal.Create((Logins, Permission.Write)).Core.Login[loginId].DeActivateAsync();
}
