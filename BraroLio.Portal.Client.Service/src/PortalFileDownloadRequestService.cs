/*
 * Organisation-scoped client for file download requests. It lists requests, fetches or cancels one
 * by id, posts a transaction download request, and streams a prepared file by its download token.
 * It keeps only the org code and HTTP client. Each member that calls the server builds its URL
 * from _orgCode and makes one request, so calls can come in any order with nothing carried between
 * them.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Client.Service;

internal class PortalFileDownloadRequestService : IFileDownloadRequest
{
    private readonly string _orgCode;
    private readonly IHttpClientService _httpClient;

    public PortalFileDownloadRequestService(IHttpClientService httpClient, string orgCode)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
    }

    public Task<PortalFileDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public Task<Stream> DownloadFileRequest()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The token goes into the path unchanged, so "abc" streams "api/org/org1/file/download/abc".
    /// Nothing here checks the token, unlike the file instance handle.
    /// </summary>
    public async Task<Stream> DownloadFileRequest(string downloadToken)
    {
        return await _httpClient.GetStreamAsync($"api/org/{_orgCode}/file/download/{downloadToken}");
    }

    public Task<PortalFileDataDto> UpdateAsync(PortalFileUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task<FileDownloadRequestDataDto> CreateAsync(FileRequestType requestType, FileDownloadRequestCreateDto request)
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<FileDownloadRequestItemDto>> ListAsync(FileDownloadRequestQueryDto queryRequest)
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<FileDownloadRequestItemDto>> ListAsync()
    {
       return await _httpClient.GetAsync<QueryResult<FileDownloadRequestItemDto>>($"api/org/{_orgCode}/FileDownLoadRequest");
    }
    /// <summary>
    /// Posts the whole request object to the transactions download endpoint and returns the
    /// server's reply read as a download response.
    /// </summary>
    public async Task<TransactionResponseDownloadDto> DownloadAsync(
        TransactionRequestDownloadDto request)
    {

        return await _httpClient.PostAsync<TransactionRequestDownloadDto, TransactionResponseDownloadDto>($"api/org/{_orgCode}/FileDownloadRequest/transactions/download", request);
    }

    /// <summary>
    /// Reading and cancelling share the same URL and differ only in the HTTP verb. Both read the
    /// reply as a status model.
    /// </summary>
    public async Task<FileRequestStatusModel> GetFileDownloadRequestById(int id)
    {
        return await _httpClient.GetAsync<FileRequestStatusModel>($"api/org/{_orgCode}/FileDownLoadRequest/{id}");
    }

    public async Task<FileRequestStatusModel> CancelFileDownloadRequestById(int id)
    {
        // DELETE on the request's URL, with the reply read as a status model.
        return await _httpClient.DeleteAsync<FileRequestStatusModel>($"api/org/{_orgCode}/FileDownLoadRequest/{id}");
    }

    public IFileDownloadRequestInstance this[int id] => throw new NotImplementedException();

    public IFileDownloadRequestInstance this[string downloadToken] => throw new NotImplementedException();
}
