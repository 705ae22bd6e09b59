/*
 * Lists, starts, checks and cancels the org's file requests, each on a new portal for Read on the
 * finance resource.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The org's file requests (Portal.Client.Service's PortalFileDownloadRequestService: the list, a bulk transaction download,
/// its status and cancel), under the finance pages' resource: api/org/{org}/FileDownloadRequest.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/FileDownloadRequest")]
public class FileDownloadRequestController : PortalControllerBase
{
    private const string Finance = "/org/finance";

    /// <summary>
    /// Every action, including the bulk download and cancel, asks only for Read.
    /// </summary>
    private IFileDownloadRequest Requests(string org) => Portal.Create((Finance, Permission.Read)).Org[org].FileDownloadRequest;

    [HttpGet]
    public Task<QueryResult<FileDownloadRequestItemDto>> List(string org, [FromQuery] FileDownloadRequestQueryDto query) =>
        Requests(org).ListAsync(query);

    [HttpPost("transactions/download")]
    public Task<TransactionResponseDownloadDto> Download(string org, TransactionRequestDownloadDto request) =>
        Requests(org).DownloadAsync(request);

    /// <summary>
    /// The int constraint keeps non-numeric ids off these routes; status and cancel both answer
    /// with the request's status model.
    /// </summary>
    [HttpGet("{id:int}")]
    public Task<FileRequestStatusModel> Get(string org, int id) => Requests(org).GetFileDownloadRequestById(id);

    /// <summary>
    /// Cancel answers with the status model, where the account controller's cancel answers nothing.
    /// </summary>
    [HttpDelete("{id:int}")]
    public Task<FileRequestStatusModel> Cancel(string org, int id) => Requests(org).CancelFileDownloadRequestById(id);
}
