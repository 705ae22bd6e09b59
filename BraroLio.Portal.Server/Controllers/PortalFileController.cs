using BraroLio.Common.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// A file by its download token (Portal.Client.Service's PortalFileInstanceService and PortalFileDownloadRequestService
/// .DownloadFileRequest, one route): api/org/{org}/file/download/{token}.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/file")]
public class PortalFileController : PortalControllerBase
{
    private const string Finance = "/org/finance";

    /// <summary>
    /// The file of a file request, through the request (it checks the caller may see its account);
    /// any other file (invoice and statement PDFs) by its own token.
    /// </summary>
    [HttpGet("download/{token}")]
    public async Task<FileStreamResult> Download(string org, string token)
    {
        var portal = Portal.Create((Finance, Permission.Read));
        Stream stream;
        try
        {
            stream = await portal.Org[org].FileDownloadRequest.DownloadFileRequest(token);
        }
        catch (AlsalioNotFoundException)
        {
            stream = await portal.Org[org].PortalFile[token].DownloadFileRequest();
        }
        return File(stream, "application/octet-stream");
    }
}
