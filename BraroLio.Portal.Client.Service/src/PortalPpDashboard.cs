/*
 * Lists an org's dashboards through ClientEntityService, overriding only ListAsync to GET
 * /api/org/{org}/Dashboard with an optional query string. PpDashboardUpdateDto serves as both the
 * create and the update type.
 */
using System;
using System.Text.Json;
using System.Web;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Common.Extensions;
using System.Threading.Tasks;
using Common.Models;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpDashboard : ClientEntityService<
        PpDashboardDataDto, PpDashboardUpdateDto, PpDashboardCreateDtoValidator,
        PpDashboardUpdateDto, PpDashboardUpdateDtoValidator,
        PpDashboardQueryDto, PpDashboardQueryDtoValidator, PpDashboardItemDto
        >, IPpDashboard
    {
        public PortalPpDashboard(
            IHttpClientService httpClient, 
            string orgCode) : base(httpClient, orgCode)
        {
        }

        public IPpDashboardInstance this[string name] => throw new NotImplementedException();

        public IPpDashboardInstance this[int id] => throw new NotImplementedException(); 

        public override string EntityName => "dashboard";

        public override async Task<QueryResult<PpDashboardItemDto>> ListAsync(PpDashboardQueryDto queryRequest)
        {
            // A null request produces no query text, so the call lists dashboards unfiltered.
            // Otherwise the request is read into a builder and rendered with ToQueryString.
            var builder = queryRequest?.ReadQueryRequest();
            var query = builder?.ToQueryString();
            var url = $"/api/org/{_orgCode}/Dashboard{query}";
            return await _httpClient.GetAsync<QueryResult<PpDashboardItemDto>>(url);
        }
    }
}
