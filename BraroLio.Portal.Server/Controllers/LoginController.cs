using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Logins (003's PortalLogin and PortalLoginInstanceService): api/core/Login/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/core/Login")]
public class LoginController : PortalControllerBase
{
    // The link e-mailed to verify an address (LoginExtensions.SendVerificationCodes) is opened before
    // sign-in. The code is Base64: a "/" in it reaches the route still escaped.
    [HttpGet("verify/{code}")]
    [AllowAnonymous]
    public Task<bool> VerifyEmailLink(string code) => Portal.Create().Core.Login.VerifyEmailLink(Uri.UnescapeDataString(code));
}
