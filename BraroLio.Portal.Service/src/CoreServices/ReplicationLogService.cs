/*
 * Serves paged, filtered lists of replication log entries, projected to DTOs and read without
 * change tracking. ListAsync checks permissions and builds the query, then filters by message
 * prefix, an id cursor, free-text search and a dynamic Where string. It then optionally counts,
 * orders by a dynamic OrderBy string or by newest id first, and pages.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;


namespace BraroLio.Portal.Service.CoreServices
{
    public class ReplicationLogService : IReplicationLog
    {
        private readonly InternalContext _internalContext;
        /// <summary>
        /// Built once per instance; entities read through it are not tracked by the context.
        /// </summary>
        private readonly IQueryable<ReplicationLog> _replicationLogs;

        /// <summary>
        /// Shared by all instances and returned unchanged by Info.
        /// </summary>
        private static readonly MetaData _metaData = new()
        {
            EntityName = nameof(ReplicationLog),
        };

        internal ReplicationLogService(InternalContext internalContext)
        {
            this._internalContext = internalContext;
            this._replicationLogs = this._internalContext.CoreRepo.ReplicationLogs.Items.AsNoTracking();
        }

        public MetaData Info() => _metaData;

        public async Task<QueryResult<ReplicationLogDataItemDto>> ListAsync(LogDataQueryDto queryRequest)
        {
            // A null request is treated as a default query.
            queryRequest ??= new LogDataQueryDto();

            var result = new QueryResult<ReplicationLogDataItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum,
            };

            // The permission check runs before any query is built or executed.
            _internalContext.ValidatePermissions();

            var query = ReplicationLogDataItemDto.Select(this._replicationLogs);

            var filtered = ApplyFilter(query, queryRequest);

            if (!queryRequest.NoCount)
            {
                // The count uses the filtered query before ordering and paging, so TotalCount is
                // the full number of matches.
                result.TotalCount = await filtered.GetCountAsync();
            }

            if (queryRequest.CountOnly)
            {
                // With CountOnly the result carries only the count and paging values, with no
                // Items.
                return result;
            }

            IOrderedQueryable<ReplicationLogDataItemDto>? ordered = null;

            if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            {
                ordered = filtered.OrderByDescending(x => x.ReplicationLogId);
            }
            else
            {
                // The OrderBy text is parsed by System.Linq.Dynamic.Core against DTO property
                // names, e.g. "Message desc".
                ordered = filtered.OrderBy(queryRequest.OrderBy);
            }

            // The skip and take amounts are derived from the result's PageSize and PageNum.
            var final = ordered
                .Skip(result.Skip())
                .Take(result.Take());

            result.Items = await final.GetListAsync();

            return result;
        }

        public async Task<QueryResult<ReplicationLogDataItemDto>> ListAsync()
        {
            // Runs the full list path with default paging, filters and ordering.
            return await ListAsync(new LogDataQueryDto());
        }

        internal static IQueryable<ReplicationLogDataItemDto> ApplyFilter(IQueryable<ReplicationLogDataItemDto> source,
            LogDataQueryDto query)
        {
            var filtered = source;

            if (!string.IsNullOrWhiteSpace(query.Message))
            {
                // Message filter is a prefix match, unlike Search below.
                filtered = filtered.Where(x => x.Message.StartsWith(query.Message));
            }

            if (query.LastRequestedId is not null || query.LastRequestedId > 0)
            {
                // Keeps only entries with ids greater than the given one, so a caller can ask for
                // entries newer than the last it saw.
                filtered = filtered.Where(x => x.ReplicationLogId > query.LastRequestedId);
            }

            if (!string.IsNullOrWhiteSpace(query.Search))
            {
                // Search matches a substring in either Message or Exception.
                filtered = filtered.Where(x => x.Message.Contains(query.Search) ||
                    x.Exception.Contains(query.Search));
            }

            if (!string.IsNullOrWhiteSpace(query.Where))
            {
                // The Where text is parsed by Dynamic LINQ and combined with the filters above.
                filtered = filtered.Where(query.Where);
            }

            return filtered;
        }
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(LogDataQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(LogDataQueryDto query, string? format) => throw new NotImplementedException();
        public IReplicationLogInstance this[string name] => throw new NotImplementedException();
        public IReplicationLogInstance this[int id] => throw new NotImplementedException();
        public Task<ReplicationLogDataDto> CreateAsync(ReplicationLogDataUpdateDto item) => throw new NotImplementedException();
    }
}
