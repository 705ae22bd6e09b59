/*
 * Manages alerts for one org. It lists alerts with filters sent as a query string, creates an
 * alert through a dedicated Create route, and fetches the alert related to a given ppGroupId. The
 * indexers return instance objects for one alert, chosen by name or by numeric id.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service;

public class PortalAlertService : ClientEntityService<AlertDataDto, AlertCreateDto, AlertCreateDtoValidator, AlertUpdateDto, AlertUpdateDtoValidator, AlertQueryDto, AlertQueryRequestValidator, AlertItemDto>,
    IAlert
{
    public PortalAlertService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {
    }

    public override string EntityName => "alert";

    /// <summary>
    /// Both indexers build a new instance object on every access, and no request is sent until a
    /// member of that object is called.
    /// </summary>
    public IAlertInstance this[string name] => new PortalAlertInstanceService(_httpClient, _orgCode, name);

    public IAlertInstance this[int id] => new PortalAlertInstanceService(_httpClient, _orgCode, id);

    public async Task CreateAlertAsync(AlertCreateDto item)
    {
        // With EntityName "alert", the URL is "api/org/{org}/alert/Create"; no response body is
        // read.
        var url = $"api/org/{_orgCode}/{EntityName}/Create";
        await _httpClient.PostAsync(url, item);
    }
    /// <summary>
    /// This override sends filters as a query string, and a null alertQueryDto gives the bare
    /// "api/org/{org}/alert" route.
    /// </summary>
    public override async Task<QueryResult<AlertItemDto>> ListAsync(AlertQueryDto alertQueryDto)
    {
        var urlQueryString = alertQueryDto?.ReadQueryRequest()?.ToQueryString();
        var url = $"api/org/{_orgCode}/{EntityName}{urlQueryString}";

        return await _httpClient.GetAsync<QueryResult<AlertItemDto>>(url);
    }

    public async Task<RelatedAlert> GetRelatedAlertAsync(int ppGroupId)
    {
        // ppGroupId is sent as a query parameter, not as a path segment.
        var url = $"/api/org/{_orgCode}/{EntityName}/GetRelatedAlert?ppGroupId={ppGroupId}";
        return await _httpClient.GetAsync<RelatedAlert>(url);
    }
}
