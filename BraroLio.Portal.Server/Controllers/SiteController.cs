/*
 * Serves an org's sites and the meter data under them through the Site service. Sites fetches that
 * service with the /org/site resource and the permission each action states: Create, Read, Update
 * or Delete. Site actions name the site in the path. Meter-data actions reach the same service and
 * then the site's MeterData, so each such call is a site lookup followed by a meter-data lookup.
 * The two info actions are open to anonymous callers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// An org's sites and their meter data (Portal.Client.Service's PortalSiteService, PortalSiteInstance, PortalSiteMeterData
/// and PortalDataPoints): api/org/{org}/site/... and api/org/{org}/meterdata/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}")]
public class SiteController : PortalControllerBase
{
    private const string Resource = "/org/site";

    /// <summary>
    /// Each action calls this anew, and changes here go through Update rather than the Write used
    /// by other controllers.
    /// </summary>
    private ISite Sites(string org, Permission permission) => Portal.Create((Resource, permission)).Org[org].Site;

    [HttpPost("site")]
    public Task<SiteDataDto> Create(string org, SiteUpdateDto item) => Sites(org, Permission.Create).CreateAsync(item);

    [HttpGet("site")]
    public Task<QueryResult<SiteItemDto>> List(string org, [FromQuery] SiteQueryDto query) => Sites(org, Permission.Read).ListAsync(query);

    /// <summary>
    /// The literal download and info segments outrank site/{name}. A GET for a site literally named
    /// download or info reaches these actions rather than Get.
    /// </summary>
    [HttpGet("site/download")]
    public Task<PortalFileDataDto> Download(string org, [FromQuery] SiteQueryDto query, string? format) =>
        Sites(org, Permission.Read).DownLoadAsync(query, format);

    /// <summary>
    /// AllowAnonymous overrides the class's Authorize for this action. The metadata is returned
    /// synchronously, not as a task.
    /// </summary>
    [HttpGet("site/info")]
    [AllowAnonymous]
    public MetaData Info(string org) => Sites(org, Permission.Read).Info();

    [HttpGet("site/{name}")]
    public Task<SiteDataDto> Get(string org, string name) => Sites(org, Permission.Read)[name].DataAsync();

    [HttpPut("site/{name}")]
    public Task<SiteDataDto> Update(string org, string name, SiteUpdateDto item) => Sites(org, Permission.Update)[name].UpdateAsync(item);

    [HttpDelete("site/{name}")]
    public Task Delete(string org, string name) => Sites(org, Permission.Delete)[name].DeleteAsync();

    [HttpGet("site/{name}/Diagram")]
    public Task<DiagramDto> Diagram(string org, string name) => Sites(org, Permission.Read)[name].GetDiagram();

    [HttpPost("site/{name}/label")]
    public Task AddLabel(string org, string name, LabelItemDto label) => Sites(org, Permission.Update)[name].AddLabel(label);

    [HttpDelete("site/{name}/label/{label}")]
    public Task DeleteLabel(string org, string name, string label) => Sites(org, Permission.Update)[name].DeleteLabel(label);

    /// <summary>
    /// The site's reads as a data frame; the site code also names the meter.
    /// </summary>
    [HttpPost("site/{nmi}/meterData")]
    public Task<DataFrame> DataPoints(string org, string nmi, DataPointQueryDto query) =>
        Sites(org, Permission.Read)[nmi].MeterData[nmi].DataPoints.ListAsync(query);

    // The meter-data routes carry the site only in their query (nmi).
    private IMeterData MeterData(string org, string? nmi, Permission permission) => Sites(org, permission)[nmi ?? string.Empty].MeterData;

    [HttpPost("meterdata")]
    public Task<MeterDataDataDto> CreateMeterData(string org, string? nmi, MeterDataUpdateDto item) =>
        MeterData(org, nmi, Permission.Create).CreateAsync(item);

    [HttpGet("meterdata")]
    public Task<QueryResult<MeterDataItemDto>> ListMeterData(string org, string? nmi, [FromQuery] MeterDataQueryDto query) =>
        MeterData(org, nmi, Permission.Read).ListAsync(query);

    /// <summary>
    /// Both dates must be present for the ranged overload to run. With only one, say fromDate set
    /// and toDate missing, that date is ignored and the overload without arguments runs.
    /// </summary>
    [HttpGet("meterdata/availability")]
    public Task<List<MeterDataAvailability>> Availability(string org, string nmi, DateTime? fromDate, DateTime? toDate) =>
        fromDate.HasValue && toDate.HasValue
            ? MeterData(org, nmi, Permission.Read).AvailabilityAsync(fromDate.Value, toDate.Value)
            : MeterData(org, nmi, Permission.Read).AvailabilityAsync();

    [HttpGet("meterdata/download")]
    public Task<PortalFileDataDto> DownloadMeterData(string org, string? nmi, [FromQuery] MeterDataQueryDto query, string? format) =>
        MeterData(org, nmi, Permission.Read).DownLoadAsync(query, format);

    [HttpGet("meterdata/info")]
    [AllowAnonymous]
    public MetaData MeterDataInfo(string org, string? nmi) => MeterData(org, nmi, Permission.Read).Info();

    /// <summary>
    /// This needs Update, and the timestamp goes to RefreshAsync exactly as bound from the request,
    /// without any conversion here.
    /// </summary>
    [HttpPost("meterdata/refresh")]
    public Task<MeterDataRefreshResult> Refresh(string org, string nmi, DateTime utcTimeStamp) =>
        MeterData(org, nmi, Permission.Update).RefreshAsync(utcTimeStamp);

    [HttpGet("meterdata/tree")]
    public Task<TreeQueryResult<MeterDataNodeDto>> MeterDataTree(string org, string? nmi, [FromQuery] MeterDataQueryDto query) =>
        MeterData(org, nmi, Permission.Read).HierarchyAsync(query);
}
