/*
 * Client for replication jobs. Most calls go to Api, which points at the core ReplicationJob route
 * whatever the org code is. The failed-node listing instead reads the org-scoped ReplicationLog
 * route. An int indexer hands out per-job instance clients for enable, suspend and start actions.
 * Query DTOs are flattened into query strings, and the node tree takes its parameters inline.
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
    /// Update DTO and validator fill both the create and update slots of the base.
    /// </summary>
    public class PortalReplicationJob : ClientEntityService<ReplicationJobDataDto,
         ReplicationJobDataUpdateDto, ReplicationJobNodeDataUpdateDtoValidator,
         ReplicationJobDataUpdateDto, ReplicationJobNodeDataUpdateDtoValidator,
        ReplicationJobDataQueryDto, ReplicationJobNodeDataQueryRequestValidator, ReplicationJobDataItemDto>, IReplicationJob
    {
        public PortalReplicationJob(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public IReplicationJobInstance this[string name] => throw new NotImplementedException();

        /// <summary>
        /// A new instance client is built on each access and carries the org code along with the
        /// job id.
        /// </summary>
        public IReplicationJobInstance this[int id] => new PortalReplicationJobInstance(_httpClient, _orgCode, id);

        public override string EntityName => "ReplicationJob";

        /// <summary>
        /// This route ignores _orgCode, so summaries, node trees and job instances are read from
        /// the core route for every org.
        /// </summary>
        public override string Api => "api/core/" + EntityName;

        public override Task<ReplicationJobDataDto> CreateAsync(ReplicationJobDataUpdateDto item)
        {
            throw new NotImplementedException();
        }
        public async Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationTopNodes(ReplicationTopNodesQueryDto queryRequest)
        {
            // This call uses the org-scoped ReplicationLog route rather than Api.
            var query = queryRequest?.ReadQueryRequest();
            return await _httpClient.GetAsync<QueryResult<ReplicationFailedNodesDto>>($"api/org/{_orgCode}/ReplicationLog/FailedNodes{query?.ToQueryString()}");
        }
        public async Task<QueryResult<ReplicationSummaryDto>> GetReplicationJobNodeSummary(ReplicationSummaryQueryDto queryRequest)
        {
            var query = queryRequest?.ReadQueryRequest();
            // Example: no query gives api/core/ReplicationJob/Summary.
            return await _httpClient.GetAsync<QueryResult<ReplicationSummaryDto>>($"{Api}/Summary{query?.ToQueryString()}");
        }
        public async Task<List<ReplicationNodeTreeItem>> GetNodeTree(int id = 0, int level = 2, string search = null)
        {
            // A blank or whitespace search drops the search parameter. Otherwise it is escaped, so
            // id=0, level=2, search "a b" gives GetNodeTree?id=0&level=2&search=a%20b.
            return await _httpClient.GetAsync<List<ReplicationNodeTreeItem>>(string.IsNullOrWhiteSpace(search) ?
                $"{Api}/GetNodeTree?id={id}&level={level}" :
                $"{Api}/GetNodeTree?id={id}&level={level}&search={Uri.EscapeDataString(search)}");
        }
        public override MetaData Info()
        {
            throw new NotImplementedException();
        }

        public override Task<QueryResult<ReplicationJobDataItemDto>> ListAsync(ReplicationJobDataQueryDto? queryRequest)
        {
            throw new NotImplementedException();
        }

        public override Task<QueryResult<ReplicationJobDataItemDto>> ListAsync()
        {
            throw new NotImplementedException();
        }
        public async Task<QueryResult<ReplicationJobInstanceDto>> GetReplicationJobInstances(ReplicationJobInstanceDataQueryDto queryRequest)
        {
            // A null request sends no query string, so all job instances are requested.
            var query = queryRequest?.ReadQueryRequest();
            return await _httpClient.GetAsync<QueryResult<ReplicationJobInstanceDto>>($"{Api}/JobInstances{query?.ToQueryString()}");
        }
    }
}
