using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Read-only list row for a replication activity, with its time shown in AEST rather than UTC.
/// </summary>
public class ReplicationActivityItemDto
{
    /// <summary>
    /// Replication Activity ID
    /// </summary>
    public int ReplicationActivityId { get; set; }
    
    /// <summary>
    /// The replication Job Node which owns this activity
    /// </summary>
    public int ReplicationJobNodeId { get; set; }

    /// <summary>
    /// Organisation code
    /// </summary>
    public string OrgCode { get; set; }

    /// <summary>
    /// The parent replication job node
    /// </summary>
    public int ParentReplicationJobNodeId { get; set; }

    /// <summary>
    /// Parent replication node type
    /// </summary>
    public ReplicationNodeTypes ParentNodeType { get; set; }

    /// <summary>
    /// The parent node entity type
    /// </summary>
    public ReplicationEntityTypes ParentEntityType { get; set; }

    /// <summary>
    /// Name of the entity related to this replication job node
    /// </summary>
    public string ParentEntityName { get; set; }

    /// <summary>
    /// Child activity node type
    /// </summary>
    public ReplicationNodeTypes ReplicationNodeType { get; set; }

    /// <summary>
    /// Replication activity status
    /// </summary>
    public ReplicationActivityStatuses ReplicationActivityStatuses { get; set; }

    /// <summary>
    /// The replication table name
    /// </summary>
    public string RemoteTableName { get; set; }

    /// <summary>
    /// The remote key
    /// </summary>
    public string RemoteKey { get; set; }

    /// <summary>
    /// Any error message
    /// </summary>
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// Timestamp of the last replication attempt
    /// </summary>
    public DateTime LastTimeChecked { get; set; }


    /// <summary>
    /// Maps an entity to a ReplicationActivityItemDto.
    /// </summary>
    /// <param name="source">ReplicationActivityNode</param>
    /// <returns>An IQueryable of type ReplicationActivityItemDto.</returns>
    public static IQueryable<ReplicationActivityItemDto> Select(IQueryable<ReplicationActivityNode> source)
    {
        // Built as a query expression, so the mapping runs in the database query and
        // ConvertUtcToAest must be translatable there or run after materialisation.
        return source.Select(v => new ReplicationActivityItemDto
        {
            ReplicationActivityId = v.ReplicationActivityNodeId,
            ReplicationJobNodeId = v.ParentReplicationJobNodeId,
            OrgCode = v.ParentReplicationJobNode.Org.OrgCode,
            ParentReplicationJobNodeId = v.ParentReplicationJobNodeId,
            ParentNodeType = v.ParentReplicationJobNode.ReplicationNodeTypeId,
            ParentEntityType = v.LocalEntityTypeId,
            ParentEntityName = v.ParentReplicationJobNode.EntityName,
            ReplicationNodeType = v.ReplicationNodeTypeId,
            ReplicationActivityStatuses = v.ReplicationActivityStatusId,
            RemoteTableName = v.RemoteTableName,
            RemoteKey = v.RemoteKey,
            ErrorMessage = v.ErrorMessage,
            LastTimeChecked = v.LastTimeCheckedUtc.ConvertUtcToAest(),
            
        });
    }
}
