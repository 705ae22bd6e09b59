/*
 * Org-scoped handle for one event. It applies the same id check as the core handle, but DataAsync
 * reads the event under the organisation's own event path.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalEventOrgInstanceService(IHttpClientService httpClient, string orgCode, int id) : IEventInstance
{
    private readonly string _orgCode = orgCode;

    /// <summary>
    /// Zero or negative ids throw at construction. Org "org1" with id 7 reads
    /// "api/org/org1/Event/7".
    /// </summary>
    private readonly int? _eventId = id <= 0
        ? throw new AlsalioInvalidReferenceException($"Invalid event id : {id}")
        : id;

    private readonly IHttpClientService _httpClient = httpClient;

    public async Task<EventDataDto> DataAsync()
    {
        return await _httpClient.GetAsync<EventDataDto>($"api/org/{_orgCode}/Event/{_eventId}");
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
