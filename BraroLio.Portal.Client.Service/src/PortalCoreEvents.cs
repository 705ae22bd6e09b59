/*
 * Client for the core event endpoints. ListAsync sends an optional query to the core event list,
 * and the integer indexer hands out a handle for one core event. The handle shares this object's
 * HTTP client and is the only way here to read a single event.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

[Obsolete("Use PortalCoreEventOrg instead")]
public class PortalCoreEvents : IEvent
{
    private readonly IHttpClientService _httpClient;

    public PortalCoreEvents(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    public IEventInstance this[string name] => throw new NotImplementedException();

    /// <summary>
    /// Each access builds a new handle without making a request. An id of zero or below throws from
    /// the handle's constructor at the moment of indexing.
    /// </summary>
    public IEventInstance this[int id] => new PortalEventInstanceService(_httpClient, id);

    public Task<EventDataDto> CreateAsync(EventUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public virtual async Task<QueryResult<EventItemDto>> ListAsync(EventQueryDto queryRequest)
    {
        // A null query gives a null url. The interpolation then adds nothing, so the request goes
        // to "/api/core/Event" with no query string.
        var url = queryRequest?.ReadQueryRequest();
        return await _httpClient.GetAsync<QueryResult<EventItemDto>>($"/api/core/Event{url?.ToQueryString()}");
    }

    public Task<PortalFileDataDto> DownLoadAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(EventQueryDto query)
    {
        throw new NotImplementedException();
    }

    public Task<PortalFileDataDto> DownLoadAsync(EventQueryDto query, string format)
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<EventItemDto>> ListAsync()
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }
}
