/*
 * Detail of one instance execution, as returned by GetJobInstanceDetail: its identity, name,
 * version, lifecycle times and runtime status, plus optional status, input, output and parent
 * text. Only CreatedTime is required among the times.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class VInstancesAllDto
{
    public string TaskHub { get; set; }
    public string InstanceId { get; set; }
    public string ExecutionId { get; set; }
    public string Name { get; set; }
    public string Version { get; set; }
    public DateTime CreatedTime { get; set; }
    public DateTime? LastUpdatedTime { get; set; }
    public DateTime? CompletedTime { get; set; }
    public DateTime? LastTime { get; set; }
    public DateTime? LastTimeAest { get; set; }
    public string RuntimeStatus { get; set; }
    public string? CustomStatusText { get; set; }
    public string? InputText { get; set; }
    public string? OutputText { get; set; }
    public string? ParentInstanceId { get; set; }
}
