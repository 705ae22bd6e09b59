using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The signed-in login's alerts in an org (Portal.Client.Service's PortalAlertService and PortalAlertInstanceService):
/// api/org/{org}/alert/... Portal.Service checks no permission on alerts.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/alert")]
public class AlertController : PortalControllerBase
{
    private IAlert Alerts(string org) => Portal.Create().Org[org].Alert;

    [HttpGet]
    public Task<QueryResult<AlertItemDto>> List(string org, [FromQuery] AlertQueryDto query) => Alerts(org).ListAsync(query);

    // The base CreateAsync posts to alert, PortalAlertService.CreateAlertAsync to alert/Create.
    [HttpPost]
    [HttpPost("Create")]
    public Task<AlertDataDto> Create(string org, AlertCreateDto item) => Alerts(org).CreateAsync(item);

    [HttpGet("GetRelatedAlert")]
    public Task<RelatedAlert> GetRelatedAlert(string org, int ppGroupId) => Alerts(org).GetRelatedAlertAsync(ppGroupId);

    [HttpGet("{alertId:int}")]
    public Task<AlertDataDto> Get(string org, int alertId) => Alerts(org)[alertId].DataAsync();
}
