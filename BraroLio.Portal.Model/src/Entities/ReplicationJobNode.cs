using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class ReplicationJobNode
{
    /// <summary>
    /// Builds an instance name from the id and the current UTC time, e.g. id 42 gives
    /// "RPL-0000042t" followed by 16 time digits.
    /// </summary>
    public static string GetAzureDurableInstanceName(int i)
    {
        // date : "o" <== It is not compatible with the restriction [a-zA-Z0-9-]{1,50}. in entry
        return $"RPL-{i:0000000}t{DateTime.UtcNow:yyMMddHHmmssffff}";
    }

    /// <summary>
    /// Recomputed on each read with a fresh timestamp, so two reads give different names; store the
    /// value if it must be reused.
    /// </summary>
    public string AzureDurableInstanceName { get { return GetAzureDurableInstanceName(ReplicationJobNodeId); } }
    public int ReplicationJobNodeId { get; set; }
    /// <summary>
    /// Null marks a root node; children hang off InverseParentReplicationJobNode.
    /// </summary>
    public int? ParentReplicationJobNodeId { get; set; }
    public ReplicationNodeTypes ReplicationNodeTypeId { get; set; }
    public int OrgId { get; set; }
    public ReplicationJobStatuses ReplicationJobStatusId { get; set; }
    public ReplicationEntityTypes ReplicationEntityTypeId { get; set; }

    /// <summary>
    /// - Customer Id for OrgCustomer replication
    /// - MeterPoint Id for CustomerMeterPoint Replication
    /// </summary>
    public int? EntityKey { get; set; }
    /// <summary>
    /// - External Customer Id for OrgCustomer
    /// - External MeterPoint Id for CustomerMeterPoint
    /// </summary>
    public string? EntityName { get; set; }
    public string? ErrorMessage { get; set; }

    public DateTime LastTimeCheckedUtc { get; set; }
    /// <summary>
    /// Replication priority in node chain. 0 is the top priority.
    /// </summary>
    public int NodePriority { get; set; }

    /// <summary>
    /// LastId if replication was queried with int in the context of remote repository. It is used as a paging and restarting mechanism.
    /// </summary>
    public int? LastIntKey { get; set; }

    /// <summary>
    /// LastTimeStamp if replication was queried with DateTime in the context of remote repository. It is used as a paging and restarting mechanism.
    /// </summary>
    public DateTime? LastTimestamp { get; set; }

    public int ErrorCounter { get; set; }

    public virtual Org Org { get; set; } = null!;
    public virtual ReplicationJobNode? ParentReplicationJobNode { get; set; }

    public virtual ICollection<ReplicationJobNode> InverseParentReplicationJobNode { get; set; } = new List<ReplicationJobNode>();

    public virtual ICollection<ReplicationActivityNode> ReplicationActivityNodes { get; set; } = new List<ReplicationActivityNode>();

    public virtual ICollection<ReplicationLog> ReplicationLogs { get; set; } = new List<ReplicationLog>();
}
