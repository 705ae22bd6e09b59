/*
 * Each action here except Info builds a portal with a resource and permission pair, then calls
 * into Core.Event. Reads and downloads ask for Read, and creation asks for Create.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The portal's events (Portal.Client.Service's PortalCoreEventsOrg for "core", PortalCoreEvents and PortalEventInstanceService,
/// IService.Core.Event): api/core/event/..., and Core.Event[id] as api/core/event/{id}.
/// </summary>
[ApiController]
[Authorize]
public class CoreEventsController : PortalControllerBase
{
    /// <summary>
    /// This resource path is paired with the permission each action needs, so changing it changes
    /// what every guarded action checks.
    /// </summary>
    private const string Events = "/core/event";

    [HttpGet("api/core/event")]
    public Task<QueryResult<EventItemDto>> List([FromQuery] EventQueryDto query) =>
        Portal.Create((Events, Permission.Read)).Core.Event.ListAsync(query);

    [HttpPost("api/core/event")]
    public Task<EventDataDto> Create(EventUpdateDto item) => Portal.Create((Events, Permission.Create)).Core.Event.CreateAsync(item);

    [HttpGet("api/core/event/download")]
    public Task<PortalFileDataDto> DownLoad([FromQuery] EventQueryDto query, string? format) =>
        Portal.Create((Events, Permission.Read)).Core.Event.DownLoadAsync(query, format);

    /// <summary>
    /// AllowAnonymous lifts the class-level Authorize for this action. It also calls Portal.Create
    /// with no resource and permission pair.
    /// </summary>
    [HttpGet("api/core/event/info")]
    [AllowAnonymous]
    public MetaData Info() => Portal.Create().Core.Event.Info();

    /// <summary>
    /// Because of the int constraint, only numeric ids reach this action.
    /// </summary>
    [HttpGet("api/core/event/{eventId:int}")]
    public Task<EventDataDto> Get(int eventId) => Portal.Create((Events, Permission.Read)).Core.Event[eventId].DataAsync();
}
