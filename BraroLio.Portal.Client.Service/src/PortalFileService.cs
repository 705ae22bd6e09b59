/*
 * Organisation-scoped file collection whose string indexer passes the org code and the given name,
 * as a download token, to a file handle. That handle validates the token and streams the file.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalFileService : IPortalFile
{
    private readonly string _orgcode;
    private readonly IHttpClientService _httpClient;

    public PortalFileService(IHttpClientService httpClient, string orgCode)
    {
        _orgcode = orgCode;
        _httpClient = httpClient;
    }

    /// <summary>
    /// A null or empty name throws from the handle's constructor during indexer access, before any
    /// request is sent. The handle is not cached, so each access builds a new one.
    /// </summary>
    public IPortalFileInstance this[string name] => new PortalFileInstanceService(_httpClient, _orgcode, name);
    public IPortalFileInstance this[int id] => throw new NotImplementedException();
    public Task<PortalFileDataDto> CreateAsync(PortalFileUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<PortalFileItemDto>> ListAsync(PortalFileQueryDto queryRequest)
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<PortalFileItemDto>> ListAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(PortalFileQueryDto query)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(PortalFileQueryDto query, string? format)
    {
        throw new NotImplementedException();
    }
    
}
