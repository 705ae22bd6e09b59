using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// Event client scoped to one organisation code, with create, list and validation coming from the
/// generic base.
/// </summary>
public class PortalCoreEventsOrg(IHttpClientService httpClient, string orgCode)
    : ClientEntityService<EventDataDto, EventUpdateDto, EventUpdateDtoValidator, EventUpdateDto, EventUpdateDtoValidator, EventQueryDto, EventQueryRequestValidator, EventItemDto>(httpClient,
        orgCode), IEvent
{
    public IEventInstance this[string name] => throw new NotImplementedException();
    /// <summary>
    /// The handle keeps the org code, so single-event reads stay in the same scope as this list:
    /// for "core" the core endpoint, for example "api/Core/Event/5".
    /// </summary>
    public IEventInstance this[int id] => _orgCode == "core"
        ? new PortalEventInstanceService(_httpClient, id)
        : new PortalEventOrgInstanceService(_httpClient, _orgCode, id);

    public override string EntityName => "event";

    /// <summary>
    /// The org code "core" is a reserved value that maps to the core endpoint instead of an
    /// organisation path, for example "api/core/event".
    /// </summary>
    public override string Api
    {
        get
        {
            if (_orgCode == "core")
                return "api/core/" + EntityName;
            return "api/org/" + _orgCode + "/" + EntityName;
        }
    }
}
