/*
 * Sends the client's account operations as HTTP calls to routes under api/org/{org}/Account. Each
 * method builds a URL from the org code given at construction, often with an account number taken
 * from the request wrapper, and passes it to the injected HTTP client service, returning whatever
 * that service deserializes. The operations cover account hierarchy trees, the lifecycle of file
 * download requests (create, list, status, cancel, fetch by token) and a detailed usage CSV
 * request. The string indexer returns a per-account instance object that shares the same client
 * and org code.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Client.Service;

public class PortalAccountService : ClientEntityService<AccountDataDto, AccountUpdateDto, AccountUpdateDtoValidator, AccountUpdateDto, AccountUpdateDtoValidator, AccountQueryDto, QueryRequestValidator<AccountQueryDto>, AccountItemDto>,
    IAccount,
    IEntityHierarchy<AccountNodeDto, AccountQueryByHierarchyDto>,
    IFileUpload
{
    public PortalAccountService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {
    }

    public override string EntityName => "account";

    /// <summary>
    /// Each access builds a new instance object and sends no request until one of its members is
    /// called; `new` hides the base indexer of the same signature, so a caller holding the base
    /// type gets the base version instead.
    /// </summary>
    public new IAccountInstance this[string name] => new PortalAccountInstance(_httpClient, _orgCode, name);

    public new IAccountInstance this[int id] => throw new NotImplementedException();

    public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync()
    {
        // With no query object, the tree is requested with no account filter.
        return await _httpClient.GetAsync<TreeQueryResult<AccountNodeDto>>($"api/org/{_orgCode}/Account/tree");
    }

    public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync(AccountQueryByHierarchyDto queryRequest)
    {
        // A null queryRequest gives a null AccountId, which interpolates as an empty string, so
        // the URL ends in "tree?accountId=". The value is not escaped before it goes into the
        // query string.
        return await _httpClient.GetAsync<TreeQueryResult<AccountNodeDto>>($"api/org/{_orgCode}/Account/tree?accountId={queryRequest?.AccountId}");
    }

    public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAllAsync(string accountIdOrNumber)
    {
        // The account id or number goes into the path as given, with no escaping, so it has to be
        // valid as a single path segment.
        return await _httpClient.GetAsync<TreeQueryResult<AccountNodeDto>>($"api/org/{_orgCode}/Account/treeall/{accountIdOrNumber}");
    }

    public Task<PortalFileDataDto> ProcessUploadAsync(PortalFileDataDto portalFileData)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> ProcessUploadAsync(string data)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename, string format)
    {
        throw new NotImplementedException();
    }

    public async Task<FileDownloadRequestDataDto> CreateFileRequestAsync(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
    {
        // AccountNumber and RequestType on the wrapper choose the route, and only the inner
        // Request is sent as the body.
        var url = $"api/org/{_orgCode}/Account/{payloadRequest.AccountNumber}/FileDownLoadRequest/{payloadRequest.RequestType}";
        return await _httpClient.PostAsync<FileDownloadRequestCreateDto, FileDownloadRequestDataDto>(url, payloadRequest.Request);
    }

    public async Task<FileDownloadRequestDataDto> GetDetailUsageCsv(FileDownloadRequestCreateExtendedDto<DetailUsageDownloadModel> payloadRequest)
    {
        var url = $"api/org/{_orgCode}/Account/{payloadRequest.AccountNumber}/DetailUsageChartCsv";
        // The DetailUsageDownloadModel body goes to its own route, but the return type is the same
        // request-data DTO that CreateFileRequestAsync returns.
        return await _httpClient.PostAsync<DetailUsageDownloadModel, FileDownloadRequestDataDto>(url, payloadRequest.Request);
    }

    public async Task<QueryResult<FileDownloadRequestItemDto>> GetFileRequestList(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
    {
        // Only AccountNumber and RequestType are read from the wrapper; its Request body is not
        // used for this GET.
        return await _httpClient.GetAsync<QueryResult<FileDownloadRequestItemDto>>($"api/org/{_orgCode}/Account/{payloadRequest.AccountNumber}/FileDownLoadRequest?RequestType={payloadRequest.RequestType}");
    }

    public async Task<FileRequestStatusModel> GetFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
    {
        // This is the same path that CancelFileRequestById uses, and FileDownloadRequestId picks
        // the request; the two differ only by verb, GET here and DELETE there.
        return await _httpClient.GetAsync<FileRequestStatusModel>($"api/org/{_orgCode}/Account/{payloadRequest.AccountNumber}/FileDownLoadRequest/{payloadRequest.FileDownloadRequestId}");
    }

    public async Task CancelFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
    {
        // Nothing is returned, so the caller learns of success only through the awaited task
        // completing.
        await _httpClient.DeleteAsync($"api/org/{_orgCode}/Account/{payloadRequest.AccountNumber}/FileDownLoadRequest/{payloadRequest.FileDownloadRequestId}");
    }

    public async Task<Stream> DownloadFileRequest(string downloadToken)
    {
        // This route is org-scoped rather than account-scoped, so the download token alone
        // identifies the file to stream.
        return await _httpClient.GetStreamAsync($"api/org/{_orgCode}/FileDownloadRequest/download/{downloadToken}");
    }
}
