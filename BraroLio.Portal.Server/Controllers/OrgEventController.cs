using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// One org's event log (Portal.Client.Service's PortalCoreEventsOrg and PortalEventOrgInstanceService for an org code):
/// api/org/{org}/Event/..., on resource "/core/event" as the events pages ask. A user's own events
/// need no permission (Portal.Service checks it only for another user's).
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/Event")]
public class OrgEventController : PortalControllerBase
{
    private IEvent Events(string org) => Portal.Create(("/core/event", Permission.Read)).Org[org].Event;

    [HttpGet]
    public Task<QueryResult<EventItemDto>> List(string org, [FromQuery] EventQueryDto query) => Events(org).ListAsync(query);

    [HttpGet("{eventId:int}")]
    public Task<EventDataDto> Get(string org, int eventId) => Events(org)[eventId].DataAsync();
}
