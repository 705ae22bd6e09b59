/*
 * State of one instance in a task hub: its execution, name and version, its created, updated and
 * completed times, and its runtime status. It also holds the lock holder and lock expiry, input,
 * output and custom status payload ids, and an optional parent instance id.
 */
namespace BraroLio.Portal.Model.Entities;

public class Instance
{
    public string? TaskHub { get; set; }
    public string? InstanceID { get; set; }
    public string? ExecutionID { get; set; }
    public string? Name { get; set; }
    public string? Version { get; set; }
    public DateTime CreatedTime { get; set; }
    public DateTime? LastUpdatedTime { get; set; }
    public DateTime? CompletedTime { get; set; }
    public string? RuntimeStatus { get; set; }
    public string? LockedBy { get; set; }
    public DateTime? LockExpiration { get; set; }
    public Guid? InputPayloadID { get; set; }
    public Guid? OutputPayloadID { get; set; }
    public Guid? CustomStatusPayloadID { get; set; }
    public string? ParentInstanceID { get; set; }
    public string? TraceContext { get; set; }
}
