/*
 * Job row returned by GetJobs and GetJobHistory. String fields default to empty rather than null,
 * and the optional times stay null.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class VJob
{
    public string Name { get; set; } = string.Empty;
    public string TaskHub { get; set; } = string.Empty;
    public string InstanceId { get; set; } = string.Empty;
    public string ExecutionId { get; set; } = string.Empty;
    public DateTime CreatedTime { get; set; }
    public DateTime? LastUpdatedTime { get; set; }
    public DateTime? CompletedTime { get; set; }
    public DateTime? LastTime { get; set; }
    public string RuntimeStatus { get; set; } = string.Empty;
}
