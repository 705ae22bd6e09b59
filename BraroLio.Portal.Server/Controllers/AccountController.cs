using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An account's file requests (003's PortalAccountService: meter data files, detailed usage CSV, their
/// status, cancel and download), under the account data tab's resource: api/org/{org}/account.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/account")]
public class AccountController : PortalControllerBase
{
    private const string Usage = "/org/usage";

    private IAccount Accounts(string org) => Portal.Create((Usage, Permission.Read)).Org[org].Account;

    private static FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> Payload(string accountNumber, int id = 0,
        FileRequestType requestType = default) =>
        new() { AccountNumber = accountNumber, FileDownloadRequestId = id, RequestType = requestType };

    [HttpPost("{accountNumber}/FileDownLoadRequest/{requestType}")]
    public Task<FileDownloadRequestDataDto> CreateFileRequest(string org, string accountNumber, FileRequestType requestType,
        FileDownloadRequestCreateDto request) =>
        Accounts(org).CreateFileRequestAsync(new() { AccountNumber = accountNumber, RequestType = requestType, Request = request });

    [HttpPost("{accountNumber}/DetailUsageChartCsv")]
    public Task<FileDownloadRequestDataDto> DetailUsageCsv(string org, string accountNumber, DetailUsageDownloadModel request) =>
        Accounts(org).GetDetailUsageCsv(new() { AccountNumber = accountNumber, RequestType = FileRequestType.DetailUsageDataCSV, Request = request });

    [HttpGet("{accountNumber}/FileDownLoadRequest")]
    public Task<QueryResult<FileDownloadRequestItemDto>> FileRequests(string org, string accountNumber, FileRequestType requestType) =>
        Accounts(org).GetFileRequestList(Payload(accountNumber, requestType: requestType));

    [HttpGet("{accountNumber}/FileDownLoadRequest/{id:int}")]
    public Task<FileRequestStatusModel> FileRequest(string org, string accountNumber, int id) =>
        Accounts(org).GetFileRequestById(Payload(accountNumber, id));

    [HttpDelete("{accountNumber}/FileDownLoadRequest/{id:int}")]
    public Task CancelFileRequest(string org, string accountNumber, int id) =>
        Accounts(org).CancelFileRequestById(Payload(accountNumber, id));

    [HttpGet("~/api/org/{org}/FileDownloadRequest/download/{downloadToken}")]
    public async Task<FileStreamResult> DownloadFileRequest(string org, string downloadToken) =>
        File(await Accounts(org).DownloadFileRequest(downloadToken), "application/octet-stream");
}
