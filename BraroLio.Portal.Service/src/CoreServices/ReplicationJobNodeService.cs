/*
 * Serves read-only, paged views of replication job nodes: plain listings, counts grouped by org,
 * type and status, failed-node lists, a node tree built from recursive SQL, and rows from the
 * dt.Instances table. Each paged method follows the same sequence. It replaces a null request with
 * defaults, copies PageSize and PageNum into a QueryResult, validates permissions, projects to a
 * DTO, and narrows the rows with a static Apply* filter. It then counts unless NoCount is set,
 * returns early on CountOnly, orders by a default or a dynamic OrderBy string, and takes one page
 * with Skip/Take. Every method shares the context and the base node query set up by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;
using Humanizer;
using BraroLio.Portal.Model.Enums;
namespace BraroLio.Portal.Service.CoreServices
{
    public class ReplicationJobNodeService : IReplicationJob
    {
        /// <summary>
        /// Static, so every instance of the service returns this same MetaData object from Info.
        /// </summary>
        private static MetaData _metaData = new MetaData() { EntityName = "ReplicationJobNode" };
        private readonly InternalContext _internalContext;
        /// <summary>
        /// Base query that the listing, summary and failed-node methods start from; it is built
        /// once per service instance, and its rows come back untracked, so changes to them are not
        /// saved through the context.
        /// </summary>
        private readonly IQueryable<ReplicationJobNode> _replicationJobNodes;

        internal ReplicationJobNodeService(InternalContext internalContext)
        {
            _internalContext = internalContext;
            // Includes Org, whose OrgCode the projections read, and ReplicationActivityNodes;
            // AsNoTracking keeps the read-only results out of the change tracker.
            _replicationJobNodes = _internalContext.CoreRepo.ReplicationJobNodes.Items
                                                .Include(x => x.Org)
                                                .Include(x => x.ReplicationActivityNodes)
                                                .AsNoTracking();
        }

        /// <summary>
        /// Lookup by name is not supported; any access throws NotImplementedException.
        /// </summary>
        public IReplicationJobInstance this[string name]
        {
            get
            {throw new NotImplementedException();}
        }

        public IReplicationJobInstance this[int id]
        {
            // Builds a new ReplicationJobServiceInstance on every access; the id is passed through
            // without being checked here.
            get{return new ReplicationJobServiceInstance(id, _internalContext);}

        }

        /// <summary>
        /// A fresh ReplicationActivityService on the same context each time; GetReplicationTopNodes
        /// uses it to fetch failed activities.
        /// </summary>
        private IReplicationActivity Activities
        {
            get
            {return new ReplicationActivityService(_internalContext);}
        }


        /// <summary>
        /// Creation is not supported and always throws.
        /// </summary>
        public Task<ReplicationJobDataDto> CreateAsync(ReplicationJobDataUpdateDto item)
        {
            throw new NotImplementedException();
        }

       
        public MetaData Info() => _metaData;

    
        public async Task<QueryResult<ReplicationJobDataItemDto>> ListAsync(ReplicationJobDataQueryDto queryRequest)
        {
            // A null request becomes an empty one, so defaults apply to paging, filtering and
            // ordering.
            if (queryRequest == null)
                queryRequest = new ReplicationJobDataQueryDto();

            var result = new QueryResult<ReplicationJobDataItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // check caller's access permission
            _internalContext.ValidatePermissions();

            // The projection to ReplicationJobDataItemDto happens before filtering, so filter,
            // Where and OrderBy strings must use DTO property names.
            var query = ReplicationJobDataItemDto.Select(_replicationJobNodes);
            var filtered = ApplyFilter(query, queryRequest);

            // The count runs on the filtered, unpaged query, so TotalCount is the number of
            // matches across all pages; with NoCount it keeps its default.
            if (!queryRequest.NoCount)
                result.TotalCount = await filtered.GetCountAsync();

            // CountOnly returns before any rows are loaded, so Items is left unset.
            if (queryRequest.CountOnly)
                return result;

            IOrderedQueryable<ReplicationJobDataItemDto> orderedQuery = null;
            // Without OrderBy, rows sort by OrgCode and then ReplicationEntityType; otherwise
            // Dynamic LINQ parses the string, e.g. "OrgCode desc".
            if (String.IsNullOrWhiteSpace(queryRequest.OrderBy))
                orderedQuery = filtered.OrderBy(x=>x.OrgCode).ThenBy(x => x.ReplicationEntityType);
            else
                orderedQuery = filtered.OrderBy(queryRequest.OrderBy);

            // Paging comes after ordering, so each page is a slice of a defined order;
            // result.Skip() and result.Take() derive the offset and size from PageNum and
            // PageSize.
            var pageQuery = orderedQuery.Skip(result.Skip()).Take(result.Take());
            result.Items = await pageQuery.GetListAsync();
            return result;
        }

        public async Task<QueryResult<ReplicationJobDataItemDto>> ListAsync()
        {
            return await ListAsync(new ReplicationJobDataQueryDto());
        }

        /// <summary>
        /// Conditions combine with AND, and null or whitespace fields are skipped. EntityName is a
        /// prefix match, Search is a substring match on EntityName, OrgCode or ErrorMessage, and
        /// Where is a Dynamic LINQ expression string.
        /// </summary>
        internal static IQueryable<ReplicationJobDataItemDto> ApplyFilter(IQueryable<ReplicationJobDataItemDto> source, ReplicationJobDataQueryDto query)
        {
            var queryable = source;

            if (!string.IsNullOrWhiteSpace(query.EntityName))
                queryable = queryable.Where(x => x.EntityName.StartsWith(query.EntityName));

            if (!string.IsNullOrWhiteSpace(query.Search))
            {
                queryable = queryable.Where(x => x.EntityName.Contains(query.Search) ||
                                                 x.OrgCode.Contains(query.Search) ||
                                                 x.ErrorMessage.Contains(query.Search)
                                                );
            }

            if (!string.IsNullOrWhiteSpace(query.Where))
                queryable = queryable.Where(query.Where);

            return queryable;
        }


        /// <summary>
        /// Counts nodes per OrgCode, node type and job status, then filters, orders and pages those
        /// groups like ListAsync.
        /// </summary>
        public async Task<QueryResult<ReplicationSummaryDto>> GetReplicationJobNodeSummary(ReplicationSummaryQueryDto queryRequest)
        {
            if (queryRequest == null)
                queryRequest = new ReplicationSummaryQueryDto();

            var result = new QueryResult<ReplicationSummaryDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // check caller's access permission
            _internalContext.ValidatePermissions();

            // ToList loads every group into memory, and AsQueryable wraps the list, so the
            // filtering, counting, ordering and paging that follow run over the in-memory groups.
            var query =  _replicationJobNodes
                        .GroupBy(x => new { x.Org.OrgCode, x.ReplicationNodeTypeId, x.ReplicationJobStatusId })
                        .Select(x => new ReplicationSummaryDto
                        {
                            OrgCode = x.Key.OrgCode,
                            TypeName = x.Key.ReplicationNodeTypeId.ToString().AddSpacesBeforeCapitals(),
                            StatusName = x.Key.ReplicationJobStatusId.ToString().AddSpacesBeforeCapitals(),
                            Count = x.Count()
                        }).ToList()
                        .AsQueryable();

            // The filters compare against TypeName and StatusName after AddSpacesBeforeCapitals
            // has converted them, not against the raw enum values.
            var filtered = ApplySummaryFilter(query, queryRequest);

            if (!queryRequest.NoCount)
                result.TotalCount = await filtered.GetCountAsync();

            if (queryRequest.CountOnly)
                return result;

            IOrderedQueryable<ReplicationSummaryDto> orderedQuery = null;
            // Default order is OrgCode, then TypeName, then StatusName.
            if (String.IsNullOrWhiteSpace(queryRequest.OrderBy))
                orderedQuery = filtered.OrderBy(x=>x.OrgCode).ThenBy(x=>x.TypeName).ThenBy(x => x.StatusName);
            else
                orderedQuery = filtered.OrderBy(queryRequest.OrderBy);

            var pageQuery = orderedQuery.Skip(result.Skip()).Take(result.Take());
            

            result.Items = await pageQuery.GetListAsync();
            return result;
        }


        /// <summary>
        /// Returns the node, its ancestors and its descendants as a flat list. Descendants start at
        /// LevelNum 0 and gain one level per step while the parent level is below level; with level
        /// 2 that gives the node (0), its children (1) and grandchildren (2). Ancestors start at
        /// the parent with -1 and count down to the root. Rows sort by LevelNum then id, so the
        /// farthest ancestor comes first.
        /// </summary>
        public async Task<List<ReplicationNodeTreeItem>> GetNodeTree(int id = 0, int level = 2, string search = null)
        {
            // Levels below 1 are raised to 1, so at least the direct children are returned.
            if (level < 1)
                level = 1;

            // Without a positive id, the first node whose ParentReplicationJobNodeId is null is
            // used as the root; if the query finds none, id becomes 0.
            if (id <= 0)
                id = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                    .AsNoTracking()
                    .Where(x => x.ParentReplicationJobNodeId == null)
                    .Select(x => x.ReplicationJobNodeId)
                    .FirstOrDefaultAsync();
            
            // fetches all ancestors and descendants of node id up to the input levels
            var result = _internalContext.CoreRepo.Database.SqlQuery<ReplicationNodeTreeItem>($@"
                    with Descendants  as 
                    ( 
                    select ReplicationJobNodeId ,  ParentReplicationJobNodeId , 0 as LevelNum ,  
                    ReplicationNodeTypeId , ReplicationNodeTypeName ,  EntityName 
                    , ReplicationJobStatusId , ReplicationJobStatusName 
                    from vwReplicationJobNodesView where ReplicationJobNodeId = {id}
                    union all
                    select child.ReplicationJobNodeId ,  child.ParentReplicationJobNodeId , Parent.LevelNum+1 as LevelNum ,  
                    child.ReplicationNodeTypeId , child.ReplicationNodeTypeName ,  child.EntityName 
                    , child.ReplicationJobStatusId , child.ReplicationJobStatusName 
                    from Descendants as Parent inner join vwReplicationJobNodesView  as Child on Child.ParentReplicationJobNodeId = Parent.ReplicationJobNodeId 
                    where 
                        ( Parent.LevelNum < {level} ) 
                    ),
                    Ascendants 
                    as 
                    (
                    select ReplicationJobNodeId ,  ParentReplicationJobNodeId , -1 as LevelNum ,  
                    ReplicationNodeTypeId , ReplicationNodeTypeName ,  EntityName 
                    , ReplicationJobStatusId , ReplicationJobStatusName 
                    from vwReplicationJobNodesView where ReplicationJobNodeId = ( select ParentReplicationJobNodeId from vwReplicationJobNodesView where ReplicationJobNodeId = {id} )
                    union all
                    select Parent.ReplicationJobNodeId ,  Parent.ParentReplicationJobNodeId , Child.LevelNum-1 as LevelNum ,  
                    Parent.ReplicationNodeTypeId , Parent.ReplicationNodeTypeName ,  Parent.EntityName 
                    , Parent.ReplicationJobStatusId , Parent.ReplicationJobStatusName 
                    from Ascendants as Child inner join vwReplicationJobNodesView  as Parent on Parent.ReplicationJobNodeId = Child.ParentReplicationJobNodeId 
                    )
                    select * from Ascendants union all select * from Descendants 
                    order by LevelNum , ReplicationJobNodeId
                    ");
            List<ReplicationNodeTreeItem> listResult;

            // Without a search term, every row from the SQL is returned; with one, EF adds a
            // filter that keeps rows with LevelNum at or below level, or whose EntityName contains
            // the term.
            if (String.IsNullOrWhiteSpace(search))
                listResult = await result.ToListAsync();
            else
                listResult = await result.Where(x => x.LevelNum <= level || x.EntityName.Contains(search)).ToListAsync();
            return listResult;
        }

        /// <summary>
        /// Same scheme as ApplyFilter: prefix matches on TypeName, StatusName and OrgCode, Search
        /// as a substring on any of the three, and Where as Dynamic LINQ.
        /// </summary>
        internal static IQueryable<ReplicationSummaryDto> ApplySummaryFilter(IQueryable<ReplicationSummaryDto> source, ReplicationSummaryQueryDto query)
        {
            var queryable = source;

            if (!string.IsNullOrWhiteSpace(query.TypeName))
                queryable = queryable.Where(x => x.TypeName.StartsWith(query.TypeName));

            if (!string.IsNullOrWhiteSpace(query.StatusName))
                queryable = queryable.Where(x => x.StatusName.StartsWith(query.StatusName));

            if (!string.IsNullOrWhiteSpace(query.OrgCode))
                queryable = queryable.Where(x => x.OrgCode.StartsWith(query.OrgCode));

            if (!string.IsNullOrWhiteSpace(query.Search))
                queryable = queryable.Where(x => x.TypeName.Contains(query.Search) ||
                                                 x.OrgCode.Contains(query.Search) ||
                                                 x.StatusName.Contains(query.Search)
                                                );

            if (!string.IsNullOrWhiteSpace(query.Where))
                queryable = queryable.Where(query.Where);

            return queryable;
        }

        /// <summary>
        /// Lists nodes whose status is Failed or HasFailure, with filtering, ordering and paging
        /// applied in memory after ToList.
        /// </summary>
        public async Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationJobNodes(ReplicationTopNodesQueryDto queryRequest)
        {
            if (queryRequest == null)
                queryRequest = new ReplicationTopNodesQueryDto();

            var result = new QueryResult<ReplicationFailedNodesDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // check caller's access permission
            _internalContext.ValidatePermissions();


            // Type gets the "Node:" prefix, and a null ErrorMessage becomes an empty string, so
            // the Message filters never read a null.
            var  filterList = _replicationJobNodes
                                .Where(x => x.ReplicationJobStatusId == ReplicationJobStatuses.Failed || x.ReplicationJobStatusId == ReplicationJobStatuses.HasFailure)
            .Select(x => new ReplicationFailedNodesDto
            {
                OrgCode = x.Org.OrgCode,
                Type = "Node:" + x.ReplicationNodeTypeId.ToString().AddSpacesBeforeCapitals(),
                EntityName = x.ReplicationEntityTypeId.ToString().AddSpacesBeforeCapitals(),
                EntityKey = x.EntityName,// this is returned for entity list update to work in ui api methods
                Message = x.ErrorMessage ?? string.Empty,
                Time = x.LastTimeCheckedUtc
            }).ToList()
            .AsQueryable();

            // A Type filter has to include the "Node:" prefix to match these rows.
            var filtered = ApplyTopNodeFilter(filterList, queryRequest);

            if (!queryRequest.NoCount)
                result.TotalCount = await filtered.GetCountAsync();

            if (queryRequest.CountOnly)
                return result;

            IOrderedQueryable<ReplicationFailedNodesDto> orderedQuery = null;
            // Newest failures come first by default, taken from LastTimeCheckedUtc.
            if (String.IsNullOrWhiteSpace(queryRequest.OrderBy))
                orderedQuery = filtered.OrderByDescending(x => x.Time);
            else
                orderedQuery = filtered.OrderBy(queryRequest.OrderBy);

            var pageQuery = orderedQuery.Skip(result.Skip()).Take(result.Take());


            result.Items = await pageQuery.GetListAsync();
            return result;
        }


        /// <summary>
        /// EntityName holds the spaced entity type, while EntityKey holds the node's own name;
        /// Search covers Message, OrgCode and EntityName but not EntityKey or Type.
        /// </summary>
        internal static IQueryable<ReplicationFailedNodesDto> ApplyTopNodeFilter(IQueryable<ReplicationFailedNodesDto> source, ReplicationTopNodesQueryDto query)
        {
            var queryable = source;

            if (!string.IsNullOrWhiteSpace(query.OrgCode))
                queryable = queryable.Where(x => x.OrgCode.StartsWith(query.OrgCode));
            if (!string.IsNullOrWhiteSpace(query.Type))
                queryable = queryable.Where(x => x.Type.StartsWith(query.Type));
            if (!string.IsNullOrWhiteSpace(query.EntityName))
                queryable = queryable.Where(x => x.EntityName.StartsWith(query.EntityName));
            if (!string.IsNullOrWhiteSpace(query.EntityKey))
                queryable = queryable.Where(x => x.EntityKey.StartsWith(query.EntityKey));
            if (!string.IsNullOrWhiteSpace(query.Message))
                queryable = queryable.Where(x => x.Message.StartsWith(query.Message));

            if (!string.IsNullOrWhiteSpace(query.Search))
                queryable = queryable.Where(x => x.Message.Contains(query.Search) ||
                                                 x.OrgCode.Contains(query.Search) ||
                                                 x.EntityName.Contains(query.Search)
                                                );

            if (!string.IsNullOrWhiteSpace(query.Where))
                queryable = queryable.Where(query.Where);

            return queryable;
        }
    

        /// <summary>
        /// queryRequest must not be null, because it is read here before any defaulting. PageSize
        /// is halved on the caller's object, and that same request goes to both sources. For
        /// example, PageSize 20 becomes 10 from each source, and 21 also becomes 10, so up to 20
        /// items come back.
        /// </summary>
        public async Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationTopNodes(ReplicationTopNodesQueryDto queryRequest)
        {
            queryRequest.PageSize = queryRequest.PageSize / 2;
            var JobNodes = await GetReplicationJobNodes(queryRequest);
            var acts = await Activities.GetReplicationActivityTopNodes(queryRequest);
            // Each source is paged on its own with the same PageNum, and the two pages are then
            // merged and sorted by Time, newest first, in memory.
            var AllItems = JobNodes.Items.Concat(acts.Items).OrderByDescending(x => x.Time);

            // The result reports the halved PageSize, and TotalCount is the sum of both sources'
            // counts.
            return new QueryResult<ReplicationFailedNodesDto>
            {
                Items = AllItems.ToList(),
                PageNum = queryRequest.PageNum,
                PageSize = queryRequest.PageSize,
                TotalCount = JobNodes.TotalCount + acts.TotalCount
            };
        }

        public async Task<QueryResult<ReplicationJobInstanceDto>> GetReplicationJobInstances(ReplicationJobInstanceDataQueryDto queryRequest)
        {
            if (queryRequest == null)
                queryRequest = new ReplicationJobInstanceDataQueryDto();

            var result = new QueryResult<ReplicationJobInstanceDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // Any exception, including a failed permission check, is rethrown as a SystemException
            // that carries only the original message.
            try
            {
                _internalContext.ValidatePermissions();
                
            // LastUpdated is the first non-null of CompletedTime, LastUpdatedTime and CreatedTime.
            // ParentName comes from the parent row in the same TaskHub. Duration is in seconds
            // from creation to completion and is 0 while CompletedTime is null; for example,
            // 10:00:00 to 10:01:30 gives 90.
            var Instances = _internalContext.CoreRepo.Database.SqlQuery<ReplicationJobInstanceDto>($@"SELECT [InstanceID] as JobInstanceId   ,[Name] JobName   ,[CreatedTime] as  Created   ,Coalesce( [CompletedTime], [LastUpdatedTime] , createdTime ) as LastUpdated 
            ,[RuntimeStatus]  [Status] ,[ParentInstanceID] ,  ( select p.name from dt.Instances p where i.ParentInstanceID IS NOT NULL AND p.InstanceID = i.ParentInstanceID and p.TaskHub = i.TaskHub) as ParentName, ISNULL(CAST( DATEDIFF(SECOND, createdTime, CompletedTime) as float),0) as Duration
             FROM  [dt].[Instances] i").AsQueryable();

                // Count runs synchronously; when it is 0, TotalCount and Items keep their
                // defaults.
                var count = Instances.Count();
                if (count > 0)
                {
                    // A field-for-field copy; no OrderBy is applied, so page contents follow the
                    // order the database returns.
                    var res = Instances.Select(x => new ReplicationJobInstanceDto
                    {
                        JobName = x.JobName,
                        JobInstanceId = x.JobInstanceId,
                        Created = x.Created,
                        LastUpdated = x.LastUpdated,
                        Status = x.Status,
                        Duration = x.Duration,
                        ParentInstanceId = x.ParentInstanceId,
                        ParentName = x.ParentName
                    });

                    if (!queryRequest.NoCount)
                        result.TotalCount = await res.GetCountAsync();

                    if (queryRequest.CountOnly)
                        return result;


                    var pageQuery = res.Skip(result.Skip()).Take(result.Take());

                    result.Items = await pageQuery.GetListAsync();

                }
            }
            catch (Exception e)
            {
                throw new SystemException($"error in GetReplicationJobInstances method with message : {e.Message}");
            }
            return result;
        }
        /// <summary>
        /// All three DownLoadAsync overloads throw NotImplementedException.
        /// </summary>
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(ReplicationJobDataQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(ReplicationJobDataQueryDto query, string? format) => throw new NotImplementedException();
    }

}
