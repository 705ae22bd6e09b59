/*
 * Records one replication step under a parent ReplicationJobNode. The step names the remote row it
 * concerns by table and by either an int or a Guid key, and the local entity type and key it maps
 * to. It also holds the action, status and priority of the step, a running error count, the last
 * error message and the time it was last checked.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class ReplicationActivityNode
{
    public int ReplicationActivityNodeId { get; set; }
    public int ParentReplicationJobNodeId { get; set; }
    public ReplicationNodeTypes ReplicationNodeTypeId { get; set; }
    public ReplicationActivityStatuses ReplicationActivityStatusId { get; set; }
    public string? RemoteTableName { get; set; }
    /// <summary>
    /// GuidKey or IntKey
    /// </summary>
    public string? RemoteKey { get; set; }
    /// <summary>
    /// Paired with RemoteGuidKey, and RemoteKey names which of the two carries the remote key.
    /// </summary>
    public int? RemoteIntKey { get; set; }
    public Guid? RemoteGuidKey { get; set; }
    public ReplicationEntityTypes LocalEntityTypeId { get; set; }
    /// <summary>
    /// Local foregin id
    /// </summary>
    public int? LocalEntityKey { get; set; }
    /// <summary>
    /// Key or Label or message idicator
    /// </summary>
    public string? LocalEntityKeyName { get; set; }
    /// <summary>
    /// Add/Update/Delete etc.
    /// </summary>
    public ReplicationActivityActions ReplicationActivityActionId { get; set; }

    public int NodePriority { get; set; }

    public string? ErrorMessage { get; set; }

    public DateTime LastTimeCheckedUtc { get; set; }

    public int ErrorCounter { get; set; }

    public virtual ReplicationJobNode ParentReplicationJobNode { get; set; } = null!;
}
