/*
 * Handle for one core event addressed by a numeric id that is checked when the object is built.
 * DataAsync reads that event from the core endpoint.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalEventInstanceService(IHttpClientService httpClient, int id) : IEventInstance
{
    /// <summary>
    /// Ids of zero or below throw from this initialiser, so no handle exists with an invalid id. Id
    /// 5 reads "api/Core/Event/5".
    /// </summary>
    private readonly int? _eventId = id <= 0
        ? throw new AlsalioInvalidReferenceException($"Invalid event id : {id}")
        : id;

    private readonly IHttpClientService _httpClient = httpClient;

    public async Task<EventDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<EventDataDto>($"api/Core/Event/{_eventId}");
    }

    public Task<EventDataDto> UpdateAsync(PortalFileUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }
}
