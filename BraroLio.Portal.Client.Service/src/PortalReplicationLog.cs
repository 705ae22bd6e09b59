/*
 * Client for replication log entries. ListAsync pages them with a GET under the org-scoped
 * ReplicationLog route, built from a log query DTO. Api chooses a core or org route from the org
 * code, but ListAsync builds its URL from _orgCode directly.
 */
using Common.Interfaces;
using System.Runtime.CompilerServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// Generic log query DTO is the query type, and the update DTO and validator fill both the
    /// create and update slots.
    /// </summary>
    public class PortalReplicationLog : ClientEntityService<ReplicationLogDataDto,
         ReplicationLogDataUpdateDto, ReplicationLogDataUpdateDtoValidator,
         ReplicationLogDataUpdateDto, ReplicationLogDataUpdateDtoValidator,
         LogDataQueryDto, ReplicationLogDataQueryRequestValidator, ReplicationLogDataItemDto>, IReplicationLog
    {
        public PortalReplicationLog(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public IReplicationLogInstance this[string name] => throw new NotImplementedException();

        public IReplicationLogInstance this[int id] => throw new NotImplementedException() ;

        public override string EntityName => "ReplicationLog";

        /// <summary>
        /// Example: org code "core" gives api/core/ReplicationLog, while "org1" gives
        /// api/org/org1/ReplicationLog.
        /// </summary>
        public override string Api => _orgCode is "core" ? "api/core/" + EntityName : "api/org/" + _orgCode + "/" + EntityName;

        public override Task<ReplicationLogDataDto> CreateAsync(ReplicationLogDataUpdateDto item)
        {
            throw new NotImplementedException();
        }
        public override MetaData Info()
        {
            throw new NotImplementedException();
        }
        public override async Task<QueryResult<ReplicationLogDataItemDto>> ListAsync(LogDataQueryDto? queryRequest)
        {
            // A null request leaves query null, and the URL then has no query string.
            var query = queryRequest?.ReadQueryRequest();
            return await _httpClient.GetAsync<QueryResult<ReplicationLogDataItemDto>>($"api/org/{_orgCode}/ReplicationLog{query?.ToQueryString()}");
        }
        public override Task<QueryResult<ReplicationLogDataItemDto>> ListAsync()
        {
            throw new NotImplementedException();
        }
    }
}
