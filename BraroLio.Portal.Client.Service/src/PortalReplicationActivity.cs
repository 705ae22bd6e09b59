/*
 * Client for replication activity records. Lists and summaries are fetched with GETs under the
 * org-scoped ReplicationActivity route, built from query DTOs. The remote table names come from a
 * fixed endpoint under the same route. Api switches between a core route and an org route, but the
 * list, summary and table-name methods here build their URLs from _orgCode directly.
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
    /// The create and update slots of the base both take the update DTO and its validator.
    /// </summary>
    public class PortalReplicationActivity : ClientEntityService<ReplicationActivityDataDto,
         ReplicationActivityDataUpdateDto, ReplicationActivityDataUpdateDtoValidator,
         ReplicationActivityDataUpdateDto, ReplicationActivityDataUpdateDtoValidator,
         ReplicationActivityDataQueryDto, ReplicationActivityDataQueryRequestValidator, ReplicationActivityItemDto>, IReplicationActivity
    {
        public PortalReplicationActivity(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public IReplicationActivityInstance this[string name] => throw new NotImplementedException();

        public IReplicationActivityInstance this[int id] => throw new NotImplementedException();

        public override string EntityName => "ReplicationActivityNode";

        /// <summary>
        /// Example: org code "core" gives api/core/ReplicationActivityNode, while "org1" gives
        /// api/org/org1/ReplicationActivityNode.
        /// </summary>
        public override string Api => _orgCode is "core" ? "api/core/" + EntityName : "api/org/" + _orgCode + "/" + EntityName;

        public override Task<ReplicationActivityDataDto> CreateAsync(ReplicationActivityDataUpdateDto item)
        {
            throw new NotImplementedException();
        }
        public async Task<List<string>> GetRemoteTableNames()
        {
            // Takes no query, so it is the same fixed GET each time for a given org.
            return await _httpClient.GetAsync<List<string>>("api/org/" + _orgCode + "/ReplicationActivity/GetRemoteTableNames");
        }        
        public async Task<QueryResult<ReplicationSummaryDto>> GetReplicationActivitySummary(ReplicationSummaryQueryDto queryRequest)
        {
            // A null request leaves query null, so the summary URL carries no query string.
            var query = queryRequest?.ReadQueryRequest();
            return await _httpClient.GetAsync<QueryResult<ReplicationSummaryDto>>($"api/org/{_orgCode}/ReplicationActivity/Summary{query?.ToQueryString()}");
        }
        public Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationActivityTopNodes(ReplicationTopNodesQueryDto queryRequest)
        {
            throw new NotImplementedException();
        }
        public override MetaData Info()
        {
            throw new NotImplementedException();
        }
        public override async Task<QueryResult<ReplicationActivityItemDto>> ListAsync(ReplicationActivityDataQueryDto? queryRequest)
        {
            // The DTO is flattened by ReadQueryRequest. A null DTO requests the unfiltered list.
            var query = queryRequest?.ReadQueryRequest();
            return await _httpClient.GetAsync<QueryResult<ReplicationActivityItemDto>>($"api/org/{_orgCode}/ReplicationActivity{query?.ToQueryString()}");
        }
        public override Task<QueryResult<ReplicationActivityItemDto>> ListAsync()
        {
            throw new NotImplementedException();
        }
    }
}
