/*
 * Flat data shape of a replication activity node, built through an explicit cast from
 * ReplicationActivityNode. The cast assigns every property one to one from the node, including the
 * ParentReplicationJobNode navigation reference, and does no conversion or lookup.
 */
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class ReplicationActivityDataDto
{
    public int ReplicationActivityNodeId { get; set; }

    public int ParentReplicationJobNodeId { get; set; }

    public ReplicationNodeTypes ReplicationNodeTypeId { get; set; }

    public ReplicationActivityStatuses ReplicationActivityStatusId { get; set; }

    /// <summary>
    /// The null! initialiser only silences the nullable warning; the cast fills the value from the
    /// node.
    /// </summary>
    public string RemoteTableName { get; set; } = null!;

    public string RemoteKey { get; set; }

    public int? RemoteIntKey { get; set; }

    public Guid? RemoteGuidKey { get; set; }

    /// <summary>
    /// The local entity type id. For table type nodes this is the same as the replication node type id
    /// </summary>
    public ReplicationEntityTypes LocalEntityTypeId { get; set; }

    public int? LocalEntityKey { get; set; }

    public string LocalEntityKeyName { get; set; } = null!;

    public ReplicationActivityActions ReplicationActivityActionId { get; set; }

    public int NodePriority { get; set; }

    public string? ErrorMessage { get; set; }

    /// <summary>
    /// Kept in UTC here, whereas ReplicationActivityItemDto.Select passes the same column through
    /// ConvertUtcToAest.
    /// </summary>
    public DateTime LastTimeCheckedUtc { get; set; }

    public int ErrorCounter { get; set; }
    
    public virtual ReplicationJobNode? ParentReplicationJobNode { get; set; }

    /// <summary>
    /// Because the operator is explicit, callers must write (ReplicationActivityDataDto)node. A
    /// null source throws on the first member access.
    /// </summary>
    public static explicit operator ReplicationActivityDataDto(ReplicationActivityNode v)
    {
	    return new()
	    {
		    ReplicationActivityNodeId = v.ReplicationActivityNodeId,
		    ParentReplicationJobNodeId = v.ParentReplicationJobNodeId,
		    ReplicationNodeTypeId = v.ReplicationNodeTypeId,
		    ReplicationActivityStatusId = v.ReplicationActivityStatusId,
		    RemoteTableName = v.RemoteTableName,
		    RemoteKey = v.RemoteKey,
		    RemoteIntKey = v.RemoteIntKey,
		    RemoteGuidKey = v.RemoteGuidKey,
		    LocalEntityTypeId = v.LocalEntityTypeId,
		    LocalEntityKey = v.LocalEntityKey,
		    LocalEntityKeyName = v.LocalEntityKeyName,
		    ReplicationActivityActionId = v.ReplicationActivityActionId,
		    NodePriority = v.NodePriority,
		    ErrorMessage = v.ErrorMessage,
		    LastTimeCheckedUtc = v.LastTimeCheckedUtc,
		    ErrorCounter = v.ErrorCounter,
		    ParentReplicationJobNode = v.ParentReplicationJobNode,
	    };
    }
}
