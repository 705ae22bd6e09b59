/*
 * Maps each HTTP action on an org's accounts to one call on the portal object graph. A helper
 * builds a portal with Portal.Create, passing a resource and permission pair, and walks
 * Org[org].Account; the action may index one account by a route segment, then returns that call's
 * task. Each request builds its own portal, so no state is shared between calls.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's accounts (Portal.Client.Service's PortalAccountService, PortalAccountInstance, PortalAccountData and
/// PortalAccountTransactionService, with the account's file requests): api/org/{org}/account/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/account")]
public class AccountController : PortalControllerBase
{
    private const string Resource = "/org/account";

    /// <summary>
    /// The permission passed is the one the action needs: Create for POST, Update for PUT and
    /// labels, Read for the rest.
    /// </summary>
    private IAccount Accounts(string org, Permission permission) => Portal.Create((Resource, permission)).Org[org].Account;

    [HttpPost]
    public Task<AccountDataDto> Create(string org, AccountUpdateDto item) => Accounts(org, Permission.Create).CreateAsync(item);

    [HttpGet]
    public Task<QueryResult<AccountItemDto>> List(string org, [FromQuery] AccountQueryDto query) => Accounts(org, Permission.Read).ListAsync(query);

    [HttpGet("download")]
    public Task<PortalFileDataDto> Download(string org, [FromQuery] AccountQueryDto query, string? format) =>
        Accounts(org, Permission.Read).DownLoadAsync(query, format!);

    /// <summary>
    /// AllowAnonymous overrides the class's Authorize, so this metadata answers without sign-in.
    /// </summary>
    [HttpGet("info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Accounts(org, Permission.Read).Info();

    [HttpGet("tree")]
    public Task<TreeQueryResult<AccountNodeDto>> Tree(string org, [FromQuery] AccountQueryByHierarchyDto query) =>
        Accounts(org, Permission.Read).HierarchyAsync(query);

    [HttpGet("treeall/{accountIdOrNumber}")]
    public Task<TreeQueryResult<AccountNodeDto>> TreeAll(string org, string accountIdOrNumber) =>
        Accounts(org, Permission.Read).HierarchyAllAsync(accountIdOrNumber);

    [HttpGet("hierarchy/{account}")]
    public Task<AccountHierarchyDto> Hierarchy(string org, string account) => Accounts(org, Permission.Read)[account].AccountHierarchyAsync();

    [HttpGet("{account}/Diagram/{requestType}")]
    public Task<DiagramDto> Diagram(string org, string account, string requestType) =>
        Accounts(org, Permission.Read)[account].GetDiagram(requestType);

    [HttpGet("{account}/summary")]
    public Task<AccountSummaryDto> Summary(string org, string account) => Accounts(org, Permission.Read)[account].GetAccountSummaryAsync();

    /// <summary>
    /// Literal single-segment routes such as info, tree and download take routing precedence over
    /// this parameter, so those words never reach here as an account name.
    /// </summary>
    [HttpGet("{name}")]
    public Task<AccountDataDto> Get(string org, string name) => Accounts(org, Permission.Read)[name].DataAsync();

    [HttpPut("{name}")]
    public Task<AccountDataDto> Update(string org, string name, AccountUpdateDto item) => Accounts(org, Permission.Update)[name].UpdateAsync(item);

    /// <summary>
    /// Labels count as an edit, so adding or deleting one needs Update rather than Create or
    /// Delete.
    /// </summary>
    [HttpPost("{name}/label")]
    public Task AddLabel(string org, string name, LabelItemDto label) => Accounts(org, Permission.Update)[name].AddLabel(label);

    [HttpDelete("{name}/label/{label}")]
    public Task DeleteLabel(string org, string name, string label) => Accounts(org, Permission.Update)[name].DeleteLabel(label);

    /// <summary>
    /// One of the account's data sets (AccountDataEnum name), answered as the dashboard model it makes.
    /// </summary>
    [HttpGet("{name}/data/{dataType}")]
    public async Task<object> Data(string org, string name, string dataType) =>
        await Accounts(org, Permission.Read)[name].Data[dataType].Execute(new Dictionary<string, string>());

    /// <summary>
    /// Creating a transaction asks for Create on the account resource; listing, downloading and
    /// info below ask for Read.
    /// </summary>
    [HttpPost("{account}/transactions")]
    public Task<TransactionDataDto> CreateTransaction(string org, string account, TransactionUpdateDto item) =>
        Accounts(org, Permission.Create)[account].Transactions.CreateAsync(item);

    [HttpGet("{account}/transactions")]
    public Task<QueryResult<TransactionItemDto>> Transactions(string org, string account, [FromQuery] TransactionQueryDto query) =>
        Accounts(org, Permission.Read)[account].Transactions.ListAsync(query);

    /// <summary>
    /// The POST download takes a request body and answers with a download response; the GET below
    /// exports the filtered transaction list as a file.
    /// </summary>
    [HttpPost("{account}/transactions/download")]
    public Task<TransactionResponseDownloadDto> DownloadTransactions(string org, string account, TransactionRequestDownloadDto request) =>
        Accounts(org, Permission.Read)[account].Transactions.DownloadAsync(request);

    [HttpGet("{account}/transactions/download")]
    public Task<PortalFileDataDto> DownloadTransactionList(string org, string account, [FromQuery] TransactionQueryDto query, string? format) =>
        Accounts(org, Permission.Read)[account].Transactions.DownLoadAsync(query, format);

    [HttpGet("{account}/transactions/info")]
    [AllowAnonymous]
    public MetaData TransactionsInfo(string org, string account) => Accounts(org, Permission.Read)[account].Transactions.Info();

    // File requests (meter data files, detailed usage CSV, their status, cancel and download), under the
    // account data tab's resource.
    private const string Usage = "/org/usage";

    /// <summary>
    /// Overload for the file request actions: every one of them, including create and cancel, gets
    /// a portal for Read on the usage resource.
    /// </summary>
    private IAccount Accounts(string org) => Portal.Create((Usage, Permission.Read)).Org[org].Account;

    /// <summary>
    /// Shared body for list, status and cancel: id defaults to 0 and requestType to the enum's
    /// default, so status for id 42 sends the account number, id 42 and the default type, with no
    /// Request set.
    /// </summary>
    private static FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> Payload(string accountNumber, int id = 0,
        FileRequestType requestType = default) =>
        new() { AccountNumber = accountNumber, FileDownloadRequestId = id, RequestType = requestType };

    [HttpPost("{accountNumber}/FileDownLoadRequest/{requestType}")]
    public Task<FileDownloadRequestDataDto> CreateFileRequest(string org, string accountNumber, FileRequestType requestType,
        FileDownloadRequestCreateDto request) =>
        Accounts(org).CreateFileRequestAsync(new() { AccountNumber = accountNumber, RequestType = requestType, Request = request });

    /// <summary>
    /// The request type is fixed to DetailUsageDataCSV, and the body is the chart's download model
    /// in place of a plain file request.
    /// </summary>
    [HttpPost("{accountNumber}/DetailUsageChartCsv")]
    public Task<FileDownloadRequestDataDto> DetailUsageCsv(string org, string accountNumber, DetailUsageDownloadModel request) =>
        Accounts(org).GetDetailUsageCsv(new() { AccountNumber = accountNumber, RequestType = FileRequestType.DetailUsageDataCSV, Request = request });

    /// <summary>
    /// requestType is not in the route, so it binds from the query string and stays the enum
    /// default if absent; the id stays 0 for a list.
    /// </summary>
    [HttpGet("{accountNumber}/FileDownLoadRequest")]
    public Task<QueryResult<FileDownloadRequestItemDto>> FileRequests(string org, string accountNumber, FileRequestType requestType) =>
        Accounts(org).GetFileRequestList(Payload(accountNumber, requestType: requestType));

    /// <summary>
    /// The int constraint means a non-numeric last segment does not match this route.
    /// </summary>
    [HttpGet("{accountNumber}/FileDownLoadRequest/{id:int}")]
    public Task<FileRequestStatusModel> FileRequest(string org, string accountNumber, int id) =>
        Accounts(org).GetFileRequestById(Payload(accountNumber, id));

    [HttpDelete("{accountNumber}/FileDownLoadRequest/{id:int}")]
    public Task CancelFileRequest(string org, string accountNumber, int id) =>
        Accounts(org).CancelFileRequestById(Payload(accountNumber, id));

    /// <summary>
    /// The leading ~ drops the controller's route prefix, so this serves
    /// api/org/{org}/FileDownloadRequest/download/{downloadToken}; the stream goes out as generic
    /// binary with no file name.
    /// </summary>
    [HttpGet("~/api/org/{org}/FileDownloadRequest/download/{downloadToken}")]
    public async Task<FileStreamResult> DownloadFileRequest(string org, string downloadToken) =>
        File(await Accounts(org).DownloadFileRequest(downloadToken), "application/octet-stream");
}
