/*
 * Answers read-only queries over replication activity nodes, each loaded with its parent job node
 * and that node's organization. Three listing operations (activity items, counts grouped by org,
 * type and status, and failed or flagged nodes) follow the same steps. Each defaults a null
 * request, calls permission validation, projects, filters with its static Apply*Filter, optionally
 * counts, then sorts and pages into a QueryResult. The constructor builds one base query that
 * every method composes on without running it directly. Creation and lookup by name or id throw
 * NotSupportedException.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service.CoreServices;
using BraroLio.Portal.Service.ExtensionMethods;
using Microsoft.IdentityModel.Tokens;
using System.Linq.Dynamic.Core;

namespace BraroLio.Portal.Service.CoreServices;
public class ReplicationActivityService : IReplicationActivity {
    /// <summary>
    /// One static instance for all service instances, returned by Info.
    /// </summary>
    private static readonly MetaData _metaData = new()
    {
        EntityName = "ReplicationActivityNode"
    };

    private readonly InternalContext _internalContext;

    /// <summary>
    /// A deferred query definition. Each method composes its own Where/Select/GroupBy on top, so no
    /// method's filters leak into another's.
    /// </summary>
    private readonly IQueryable<ReplicationActivityNode> _replicationActivityNodes;

    internal ReplicationActivityService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        // The Include/ThenInclude chain loads ParentReplicationJobNode.Org, whose OrgCode is read
        // by every projection here. AsNoTracking is used because this query is only read.
        _replicationActivityNodes = _internalContext.CoreRepo.ReplicationActivityNodes.Items
            .Include(x => x.ParentReplicationJobNode)
            .ThenInclude(x => x.Org)
            .AsNoTracking();
    }

    /// <summary>
    /// Per-item access by name or id is not offered; callers must go through the list methods.
    /// </summary>
    public IReplicationActivityInstance this[string name] =>
        throw new NotSupportedException();

    public IReplicationActivityInstance this[int id] =>
        throw new NotSupportedException();

    public Task<ReplicationActivityDataDto> CreateAsync(ReplicationActivityDataUpdateDto item)
    {
        throw new NotSupportedException();
    }

    public MetaData Info()
    {
        return _metaData;
    }

    public async Task<QueryResult<ReplicationActivityItemDto>>
        ListAsync(ReplicationActivityDataQueryDto queryRequest)
    {
        // A null request becomes a default query, so a caller can pass null and get the unfiltered
        // first page.
        queryRequest ??= new();

        QueryResult<ReplicationActivityItemDto> result = new()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };
        // Called after the result shell is built but before any query runs, so a failing check
        // stops the work before the database is touched.
        _internalContext.ValidatePermissions();

        IQueryable<ReplicationActivityItemDto> items = ReplicationActivityItemDto.Select(_replicationActivityNodes);

        IQueryable<ReplicationActivityItemDto> filtered = ApplyFilter(items, queryRequest);


        // The count is taken on the filtered query before sorting and paging, so TotalCount covers
        // all matches, not just the returned page.
        if (!queryRequest.NoCount)
            result.TotalCount = await filtered.GetCountAsync();

        // With CountOnly the method returns before sorting and paging, leaving Items unset.
        if (queryRequest.CountOnly)
            return result;

        IOrderedQueryable<ReplicationActivityItemDto>? sorted = null;

        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            // Default order is organization code, then node type, which keeps paging stable when
            // no OrderBy text is supplied.
            sorted = filtered
                .OrderBy(x => x.OrgCode)
                .ThenBy(x => x.ReplicationNodeType);
        }
        else
        {
            // Dynamic LINQ parses the text, for example "OrgCode desc", against
            // ReplicationActivityItemDto property names.
            sorted = filtered.OrderBy(queryRequest.OrderBy);
        }

        IQueryable<ReplicationActivityItemDto> paginated = sorted
            .Skip(result.Skip())
            .Take(result.Take());

        result.Items = await paginated.GetListAsync();

        return result;
    }

    public async Task<QueryResult<ReplicationActivityItemDto>> ListAsync() =>
        await ListAsync(new ReplicationActivityDataQueryDto());

    /// <summary>
    /// Each filter applies only when its query value is set. All applied filters are ANDed, for
    /// example Org "ABC" plus Status Failed keeps only failed rows of that org. Search ORs across
    /// three fields, and the raw Where text runs last.
    /// </summary>
    internal static IQueryable<ReplicationActivityItemDto> ApplyFilter(IQueryable<ReplicationActivityItemDto> source,
        ReplicationActivityDataQueryDto query)
    {
        IQueryable<ReplicationActivityItemDto> items = source;


        if (!string.IsNullOrWhiteSpace(query.RemoteTableName))
        {
            items = items.Where(x => x.RemoteTableName.StartsWith(query.RemoteTableName));

        }

        if (!string.IsNullOrWhiteSpace(query.Org))
        {
            items = items.Where(x => x.OrgCode == query.Org);
        }

        if (query.Status != null)
        {
            items = items.Where(x => x.ReplicationActivityStatuses == query.Status);
        }

        if (query.NodeType != null)
        {
            items = items.Where(x => x.ReplicationNodeType == query.NodeType);
        }

        if (!string.IsNullOrWhiteSpace(query.RemoteTableName))
        {
            items = items.Where(x => x.RemoteTableName == query.RemoteTableName);
        }

        if (!string.IsNullOrWhiteSpace(query.RemoteKey))
        {
            items = items.Where(x => x.RemoteKey.Contains(query.RemoteKey));
        }

        if (!string.IsNullOrWhiteSpace(query.ErrorMessage))
        {
            items = items.Where(x => x.ErrorMessage.Contains(query.ErrorMessage));
        }


        if (query.ParentJobNodeId != null)
        {
            items = items.Where(x => x.ParentReplicationJobNodeId == query.ParentJobNodeId);
        }

        if (query.ParentNodeType != null)
        {
            items = items.Where(x => x.ParentNodeType == query.ParentNodeType);
        }

        if (query.ParentEntityType != null)
        {
            items = items.Where(x => x.ParentEntityType == query.ParentEntityType);
        }

        if (!string.IsNullOrWhiteSpace(query.ParentEntityName))
        {
            items = items.Where(x => x.ParentEntityName.Contains(query.ParentEntityName));
        }


        // Search matches if the text appears in the table name, key or error message.
        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            items = items.Where(x =>
            x.RemoteTableName.Contains(query.Search) ||
            x.RemoteKey.Contains(query.Search) ||
            x.ErrorMessage.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            // The Where string is parsed by System.Linq.Dynamic.Core against the DTO's properties
            // and ANDed with the earlier filters.
            items = items.Where(query.Where);
        }

        return items;
    }


    /// <summary>
    /// Returns one row per distinct combination of org code, node type and status, with how many
    /// nodes fall in it. For example, three Failed nodes of one type for org X collapse into a
    /// single row with Count 3.
    /// </summary>
    public async Task<QueryResult<ReplicationSummaryDto>> GetReplicationActivitySummary(ReplicationSummaryQueryDto queryRequest)
    {
        queryRequest ??= new();

        QueryResult<ReplicationSummaryDto> result = new()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };
        _internalContext.ValidatePermissions();

        IQueryable<ReplicationActivityNode> items = _replicationActivityNodes;

        // The grouping and count run in the database via ToList. The enum ids are turned into
        // display text afterwards, so later filters match that text, not the ids.
        List<ReplicationSummaryDto> groupedList = items
            .GroupBy(x => new {
                x.ParentReplicationJobNode.Org.OrgCode,
                x.ReplicationNodeTypeId,
                x.ReplicationActivityStatusId
            })
            .Select(x => new ReplicationSummaryDto()
            {
                OrgCode = x.Key.OrgCode,
                TypeName = x.Key.ReplicationNodeTypeId.ToString().AddSpacesBeforeCapitals(),
                StatusName = x.Key.ReplicationActivityStatusId.ToString().AddSpacesBeforeCapitals(),
                Count = x.Count()
            })
            .ToList();

        // Filtering, counting, sorting and paging below run in memory over the grouped rows, so
        // string matches follow .NET string rules, which are case-sensitive.
        IQueryable<ReplicationSummaryDto> reduceList = groupedList.AsQueryable();

        IQueryable<ReplicationSummaryDto> filtered = ApplySummaryFilter(reduceList, queryRequest);

        if (!queryRequest.NoCount)
            result.TotalCount = await filtered.GetCountAsync();

        if (queryRequest.CountOnly)
            return result;

        IOrderedQueryable<ReplicationSummaryDto>? sorted = null;

        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
             // Default order is org code, then type name, then status name, all as display text.
             sorted = filtered
                .OrderBy(x => x.OrgCode)
                .ThenBy(x => x.TypeName)
                .ThenBy(x => x.StatusName);
        }
        else
        {
            sorted = filtered.OrderBy(queryRequest.OrderBy);
        }

        IQueryable<ReplicationSummaryDto> paginated = sorted
            .Skip(result.Skip())
            .Take(result.Take());

        result.Items = await paginated.GetListAsync();

        return result;
    }

    /// <summary>
    /// Uses prefix matching for the three named fields and substring matching for Search, all over
    /// in-memory summary rows.
    /// </summary>
    internal static IQueryable<ReplicationSummaryDto> ApplySummaryFilter(IQueryable<ReplicationSummaryDto> source,
        ReplicationSummaryQueryDto query)
    {
        IQueryable<ReplicationSummaryDto> items = source;

        if (!string.IsNullOrWhiteSpace(query.TypeName))
        {
            items = items.Where(x => x.TypeName.StartsWith(query.TypeName));
        }
        if (!string.IsNullOrWhiteSpace(query.StatusName))
        {
            items = items.Where(x => x.StatusName.StartsWith(query.StatusName));
        }
        if (!string.IsNullOrWhiteSpace(query.OrgCode))
        {
            items = items.Where(x => x.OrgCode.StartsWith(query.OrgCode));
        }


        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            items = items.Where(x =>
            x.TypeName.Contains(query.Search) ||
            x.OrgCode.Contains(query.Search) ||
            x.StatusName.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            items = items.Where(query.Where);
        }

        return items;
    }

    /// <summary>
    /// Returns each distinct non-null table name once. With no OrderBy, the order is whatever the
    /// database returns.
    /// </summary>
    public async Task<List<string>> GetRemoteTableNames()
    {
        _internalContext.ValidatePermissions();

        return await _replicationActivityNodes
            .Where(x => x.RemoteTableName != null)
            .Select(x => x.RemoteTableName!)
            .Distinct()
            .ToListAsync();
    }



    /// <summary>
    /// Lists nodes whose status is Failed or Flagged as flat rows, newest first by default, for a
    /// failures view.
    /// </summary>
    public async Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationActivityTopNodes(ReplicationTopNodesQueryDto queryRequest)
    {
        queryRequest ??= new();

        QueryResult<ReplicationFailedNodesDto> result = new()
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        _internalContext.ValidatePermissions();

        // Every Type starts with "Act:". A Type filter like "Act" matches all rows, while one
        // without that prefix matches none.
        IQueryable<ReplicationFailedNodesDto> failedNodes = _replicationActivityNodes
             .Where(x => x.ReplicationActivityStatusId == ReplicationActivityStatuses.Failed ||
                         x.ReplicationActivityStatusId == ReplicationActivityStatuses.Flagged)
             .Select(x => new ReplicationFailedNodesDto()
             {
                 OrgCode = x.ParentReplicationJobNode.Org.OrgCode,
                 Type = "Act:" + x.ReplicationNodeTypeId.ToString().AddSpacesBeforeCapitals(),
                 EntityName = x.RemoteTableName ?? string.Empty,
                 EntityKey = x.RemoteKey ?? string.Empty,
                 Message = x.ErrorMessage ?? string.Empty,
                 Time = x.LastTimeCheckedUtc
             });


        // ToList loads every failed or flagged node into memory. Filtering, counting and paging
        // then run there, where the ?? string.Empty fallbacks let StartsWith and Contains run on
        // EntityName, EntityKey and Message without null checks.
        IQueryable<ReplicationFailedNodesDto> reduceList = failedNodes.ToList().AsQueryable();

        IQueryable<ReplicationFailedNodesDto> filtered = ApplyTopNodeFilter(reduceList, queryRequest);

        if (!queryRequest.NoCount)
            result.TotalCount = await filtered.GetCountAsync();

        if (queryRequest.CountOnly)
            return result;

        IOrderedQueryable<ReplicationFailedNodesDto>? sorted = null;

        if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
        {
            // Default sort is by LastTimeCheckedUtc descending, so page one holds the most
            // recently checked failures.
            sorted = filtered.OrderByDescending(x => x.Time);
        }
        else
        {
            sorted = filtered.OrderBy(queryRequest.OrderBy);
        }

        IQueryable<ReplicationFailedNodesDto> paginated = sorted
            .Skip(result.Skip())
            .Take(result.Take());

        result.Items = await paginated.GetListAsync();

        return result;

    }


    /// <summary>
    /// Prefix matching on org, type, entity name, key and message, with Search covering message,
    /// org code and entity name, ANDed together and followed by any dynamic Where text.
    /// </summary>
    internal static IQueryable<ReplicationFailedNodesDto> ApplyTopNodeFilter(IQueryable<ReplicationFailedNodesDto> source,
        ReplicationTopNodesQueryDto query)
    {
        IQueryable<ReplicationFailedNodesDto> items = source;

        if (!string.IsNullOrWhiteSpace(query.OrgCode))
        {
            items = items.Where(x => x.OrgCode.StartsWith(query.OrgCode));
        }
        if (!string.IsNullOrWhiteSpace(query.Type))
        {
            items = items.Where(x => x.Type.StartsWith(query.Type));
        }
        if (!string.IsNullOrWhiteSpace(query.EntityName))
        {
            items = items.Where(x => x.EntityName.StartsWith(query.EntityName));
        }
        if (!string.IsNullOrWhiteSpace(query.EntityKey))
        {
            items = items.Where(x => x.EntityKey.StartsWith(query.EntityKey));
        }
        if (!string.IsNullOrWhiteSpace(query.Message))
        {
            items = items.Where(x => x.Message.StartsWith(query.Message));
        }

        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            items = items.Where(x =>
            x.Message.Contains(query.Search) ||
            x.OrgCode.Contains(query.Search) ||
            x.EntityName.Contains(query.Search));
        }

        if (!string.IsNullOrWhiteSpace(query.Where))
        {
            items = items.Where(query.Where);
        }

        return items;
    }

    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ReplicationActivityDataQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ReplicationActivityDataQueryDto query, string? format) => throw new NotImplementedException();
}
