/*
 * Describes job instances. JobInstanceItemDto holds a name, ids, timestamps and a runtime status
 * string, and derives the duration and state flags from these. JobInstanceDataDto adds payloads,
 * counters and a history of events. Status checks compare exact, case-sensitive strings, so any
 * other value, including the empty default, makes every flag false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.Replications;

public class JobInstanceDataDto : JobInstanceItemDto
{
    public string InputPayload { get; set; }
    public string OutputPayload { get; set; }
    public string CustomStatusPayload { get; set; }
    public string ExecutionStartedInput { get; set; }
    [JsonIgnore]
    [NotMapped]
    public string ActualInput => InputPayload ?? ExecutionStartedInput;
    public int Executions { get; set; }
    public int OrchestratorsStarted { get; set; }
    public int HistoryCount { get; set; }
    public string ExecutionId { get; set; } = string.Empty;
    [NotMapped]
    public List<JobInstanceHistoryDto> History { get; set; } = [];
}

public class JobInstanceHistoryDto
{
    public long SequenceNumber { get; set; }
    public string EventType { get; set; } = string.Empty;
    public int? TaskId { get; set; }
    public DateTime Timestamp { get; set; }
    public string Name { get; set; }
    public string RuntimeStatus { get; set; }
    public DateTime? VisibleTime { get; set; }
    public string ChildInstanceId { get; set; }
    public string LogText { get; set; }
    public LogLevel? LogLevel { get; set; }
    public bool? Success { get; set; }
    public string ErrorMessage { get; set; }
    public string TaskInput { get; set; }
    public string TaskOutput { get; set; }
    public string JobInput { get; set; }
    public string JobOutput { get; set; }
    [JsonIgnore]
    public string ActualInput => TaskInput ?? JobInput;
    [JsonIgnore]
    public string ActualOutput => TaskOutput ?? JobOutput;
}

public class JobInstanceItemDto
{
    public string Name { get; set; } = string.Empty;
    public string InstanceId { get; set; } = string.Empty;
    public DateTime CreatedTimeUtc { get; set; }
    public DateTime LastUpdatedTimeUtc { get; set; }
    /// <summary>
    /// Gives elapsed seconds from creation to the last update. An update 90 seconds after creation
    /// gives 90, and the value is negative if the update time is earlier.
    /// </summary>
    public double Duration => (LastUpdatedTimeUtc - CreatedTimeUtc).TotalSeconds;
    public string RuntimeStatus { get; set; } = string.Empty;
    public bool IsRunning => RuntimeStatus == "Running" || RuntimeStatus == "Pending";
    /// <summary>
    /// Failed and Terminated count as completed here, so IsCompleted and IsFailed can both be true.
    /// Only "Completed" makes IsSuccess true.
    /// </summary>
    public bool IsCompleted => RuntimeStatus == "Completed" || RuntimeStatus == "Failed" || RuntimeStatus == "Terminated";
    public bool IsFailed => RuntimeStatus == "Failed" || RuntimeStatus == "Terminated";
    public bool IsSuccess => RuntimeStatus == "Completed";

    public string ParentInstanceId { get; set; } = string.Empty;
    public string ParentName { get; set; } = string.Empty;
    public bool IsPending => RuntimeStatus == "Pending";
    /// <summary>
    /// A suspended instance is counted as neither running nor completed.
    /// </summary>
    public bool IsSuspended => RuntimeStatus == "Suspended";
}

public class ReplicationNodeDto
{
    public int ReplicationJobNodeId { get; set; }
    public int NodePriority { get; set; }
}
