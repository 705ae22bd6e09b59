using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Reports of an org (Portal.Client.Service's PortalReport and PortalReportInstance): api/org/{org}/report...
/// Portal.Service answers them from the org's billing system. Portal.Service's IReport has no create, download or info
/// member, so Portal.Client.Service's inherited POST report, report/download and report/info have nothing to call.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/report")]
public class ReportController : PortalControllerBase
{
    private IReport Reports(string org) => Portal.Create().Org[org].Report;

    [HttpGet]
    public Task<QueryResult<ReportItemDto>> List(string org, [FromQuery] ReportQueryDto query) => Reports(org).ListAsync(query);

    [HttpGet("{name}")]
    public Task<ReportDataDto> Get(string org, string name) => Reports(org)[name].DataAsync();

    [HttpPut("{name}")]
    public Task<ReportDataDto> Update(string org, string name, ReportUpdateDto item) => Reports(org)[name].UpdateAsync(item);

    [HttpDelete("{name}")]
    public Task Delete(string org, string name) => Reports(org)[name].DeleteAsync();

    [HttpPost("{name}/execute")]
    public Task<ReportDataDto> Execute(string org, string name) => Reports(org)[name].ExecuteAsync();
}
