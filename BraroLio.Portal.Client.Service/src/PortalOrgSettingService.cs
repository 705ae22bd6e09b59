/*
 * Lists an org's settings. The query DTO is turned into a query string, appended to the org's
 * OrgSetting route, and the paged QueryResult is read back through the shared HTTP client.
 */
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// The settings of one org; listing only, as IOrgSetting offers.
/// </summary>
public class PortalOrgSettingService : IOrgSetting
{
    private readonly IHttpClientService _httpClient;
    private readonly string _orgCode;

    public PortalOrgSettingService(IHttpClientService httpClient, string orgCode)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
    }

    public async Task<QueryResult<OrgSettingItemDto>> ListAsync(OrgSettingQueryDto queryRequest)
    {
        var query = queryRequest?.ReadQueryRequest();

        // When queryRequest is null, query is null and query?.ToQueryString() interpolates as an
        // empty string, so the bare OrgSetting route is requested.
        return await _httpClient.GetAsync<QueryResult<OrgSettingItemDto>>($"api/org/{_orgCode}/OrgSetting{query?.ToQueryString()}");
    }
}
