/*
 * Reads one event log entry by id. Contexts whose org code is "core" see events of every org, and
 * any other org sees only its own. DataAsync checks permissions and throws a not-found exception
 * when no row matches, then loads the row and casts it to the data DTO. Update and delete throw
 * NotSupportedException.
 */
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

using Microsoft.EntityFrameworkCore;

namespace BraroLio.Portal.Service.OrgServices;

internal class EventServiceInstance : IEventInstance
{
    private readonly IQueryable<EventLog> _events;
    private readonly InternalContext _internalContext;

    internal EventServiceInstance(int eventId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _events = internalContext.CoreRepo.Events.Items.Where(x => x.EventId == eventId);
        // The lambda reads the context's org code when the query executes.
        if (internalContext.EntityOrg.OrgCode != "core")
            _events = _events.Where(x => x.OrgCode == _internalContext.EntityOrg.OrgCode);
    }

    public async Task<EventDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();
        var exists = await _events.AsNoTracking().FirstOrDefaultAsync();
        if (exists == null)
            throw new AlsalioNotFoundException("Event Id is not valid");

        return (EventDataDto)await _events.FirstAsync();
    }

    public Task<EventDataDto> UpdateAsync(PortalFileUpdateDto item)
    {
        throw new NotSupportedException();
    }

    public Task DeleteAsync()
    {
        throw new NotSupportedException();
    }
}
