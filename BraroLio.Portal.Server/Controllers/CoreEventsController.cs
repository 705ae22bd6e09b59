using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The portal's events (003's PortalCoreEventsOrg for "core", PortalCoreEvents, PortalEventInstanceService and
/// PortalEventOrgInstanceService, IService.Core.Event): api/core/event/...
/// </summary>
[ApiController]
[Authorize]
public class CoreEventsController : PortalControllerBase
{
    private const string Events = "/core/event";

    [HttpGet("api/core/event")]
    public Task<QueryResult<EventItemDto>> List([FromQuery] EventQueryDto query) =>
        Portal.Create((Events, Permission.Read)).Core.Event.ListAsync(query);

    [HttpPost("api/core/event")]
    public Task<EventDataDto> Create(EventUpdateDto item) => Portal.Create((Events, Permission.Create)).Core.Event.CreateAsync(item);

    [HttpGet("api/core/event/download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] EventQueryDto query, string? format) =>
        Portal.Create((Events, Permission.Read)).Core.Event.DownLoadAsync(query, format);

    [HttpGet("api/core/event/info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Core.Event.Info();

    [HttpGet("api/core/event/{eventId:int}")]
    public Task<EventDataDto> Get(int eventId) => Portal.Create((Events, Permission.Read)).Core.Event[eventId].DataAsync();

    /// <summary>
    /// One event of an org; 003 reaches the portal's own events (IService.Core.Event[id]) here with the org "core".
    /// </summary>
    [HttpGet("api/org/{org}/event/{eventId:int}")]
    public Task<EventDataDto> GetOfOrg(string org, int eventId) => org == "core"
        ? Portal.Create((Events, Permission.Read)).Core.Event[eventId].DataAsync()
        : Portal.Create(("/org/event", Permission.Read)).Org[org].Event[eventId].DataAsync();
}
