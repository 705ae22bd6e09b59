using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.Extensions.Logging;

namespace BraroLio.Portal.Model.Entities;
/// <summary>
/// ReplicationLog stores the status of replication job inclusive of processes linked to jobs
/// Every replication runs as sub-tasks of replication job.
/// </summary>
public class ReplicationLog
{
    /// <summary>
    /// Each log row belongs to one job node.
    /// </summary>
    [Key]
    public int ReplicationLogId { get; set; }
    public int ReplicationJobNodeId { get; set; }
    public LogLevel LogLevel { get; set; }
    /// <summary>
    /// Messages over 250 characters fail validation; longer text goes in LogException, which has no
    /// limit.
    /// </summary>
    [MaxLength(250)]
    public string? LogMessage { get; set; }
    public string? LogException { get; set; }
    // navigate...
    [InverseProperty("ReplicationLogs")]
    public virtual ReplicationJobNode ReplicationJobNode { get; set; } = null!;
    /// <summary>
    /// Defaults to creation time in UTC when the object is built, not when it is saved.
    /// </summary>
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
}
