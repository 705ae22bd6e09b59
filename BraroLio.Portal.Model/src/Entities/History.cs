/*
 * One history event of a task-hub instance execution. It is identified by task hub, instance and
 * execution ids, with SequenceNumber ordering events, and adds event type, task id, runtime
 * status, timing and a payload id.
 */
namespace BraroLio.Portal.Model.Entities;

public class History
{
    public string? TaskHub { get; set; }
    public string? InstanceID { get; set; }
    public string? ExecutionID { get; set; }
    public long SequenceNumber { get; set; }
    public string? EventType { get; set; }
    public int? TaskID { get; set; }
    public DateTime Timestamp { get; set; }
    public bool IsPlayed { get; set; }
    public string? Name { get; set; }
    public string? RuntimeStatus { get; set; }
    public DateTime? VisibleTime { get; set; }
    public Guid? DataPayloadID { get; set; }
    public string? TraceContext { get; set; }
}
