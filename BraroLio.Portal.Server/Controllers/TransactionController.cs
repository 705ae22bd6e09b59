using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The org's transactions (Portal.Client.Service's PortalTransactionService, IService.Org[org].Transactions):
/// api/org/{org}/FileDownloadRequest/transactions... Its POST .../download is the same route as
/// PortalFileDownloadRequestService.DownloadAsync and is served once, by the file-request controller
/// (Portal.Service's Org[org].FileDownloadRequest.DownloadAsync hands it to the same TransactionInstanceService).
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/FileDownloadRequest/transactions")]
public class TransactionController : PortalControllerBase
{
    private ITransaction Transactions(string org) => Portal.Create().Org[org].Transactions;

    [HttpGet]
    public Task<QueryResult<TransactionItemDto>> List(string org, [FromQuery] TransactionQueryDto query) => Transactions(org).ListAsync(query);

    [HttpPost]
    public Task<TransactionDataDto> Create(string org, TransactionUpdateDto item) => Transactions(org).CreateAsync(item);

    [HttpGet("download")]
    public Task<PortalFileDataDto> DownLoad(string org, [FromQuery] TransactionQueryDto query, string? format) =>
        Transactions(org).DownLoadAsync(query, format);

    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Transactions(org).Info();
}
