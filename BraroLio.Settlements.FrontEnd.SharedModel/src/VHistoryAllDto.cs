/*
 * One history event of an instance execution, keyed by task hub, instance, execution and sequence
 * number. TimestampAest, Name, VisibleTime and Payload may be null.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class VHistoryAllDto
{
    public string TaskHub { get; set; } 
    public string InstanceId { get; set; } 
    public string ExecutionId { get; set; }
    public long SequenceNumber { get; set; }
    public string EventType { get; set; }
    public int? TaskId { get; set; } 
    public DateTime Timestamp { get; set; } 
    public DateTime? TimestampAest { get; set; }
    public bool IsPlayed { get; set; }
    public string? Name { get; set; }
    public string RuntimeStatus { get; set; } 
    public DateTime? VisibleTime { get; set; }
    public string? Payload { get; set; } 
}
