/*
 * Handle for one downloadable file in an organisation, keyed by a download token fixed at
 * construction. DownloadFileRequest() with no argument streams the file from the org's download
 * path using that token.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalFileInstanceService : IPortalFileInstance
{
    private readonly string _orgCode;
    private readonly string _token;
    private readonly IHttpClientService _httpClient;

    /// <summary>
    /// A null or empty token throws here, so the stored token is never empty.
    /// </summary>
    public PortalFileInstanceService(IHttpClientService httpClient, string orgCode, string downloadToken)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
        _token = string.IsNullOrEmpty(downloadToken) ? 
            throw new AlsalioInvalidReferenceException($"Invalid token : {downloadToken}") : downloadToken;
    }

    /// <summary>
    /// Numeric tokens of zero or below throw. Any other value is stored as text, so 12 streams from
    /// "api/org/org1/file/download/12".
    /// </summary>
    public PortalFileInstanceService(IHttpClientService httpClient, string orgCode, int downloadToken)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
        _token = downloadToken <= 0 ? throw new AlsalioInvalidReferenceException($"Invalid token: {downloadToken}") :
            downloadToken.ToString();
    }

    public Task<PortalFileDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public async Task<Stream> DownloadFileRequest()
    {
        // Uses only the stored token and org code, e.g. "api/org/org1/file/download/abc".
        return await _httpClient.GetStreamAsync($"api/org/{_orgCode}/file/download/{_token}");
    }

    public Task<Stream> DownloadFileRequest(string downloadToken)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> UpdateAsync(PortalFileUpdateDto item)
    {
        throw new NotImplementedException();
    }

    Task<(string name, Stream stream)> IPortalFileInstance.DownLoadAsync()
    {
        throw new NotImplementedException();
    }
}
