/*
 * Replays one orchestration's stored history events into state that the component re-renders step
 * by step. On each parameter change, the synchronous hook builds a fresh BlockManager holding the
 * name and the instance id of the first history item. The asynchronous hook then walks the items,
 * sends each event type to a BlockManager method, advances the end times of open tasks, re-renders
 * and pauses. BlockManager groups scheduled activities and sub-orchestrations into BlockItems by
 * name and kind, with one TaskItem per scheduling, and tracks run, orchestrator and timer state.
 */
using BraroLio.Settlements.FrontEnd.SharedModel;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Primitives;
using System.Net.NetworkInformation;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using static MudBlazor.Color;
using System.Text.Json;
using MudBlazor;
using BraroLio.Common;
using Microsoft.AspNetCore.Authorization;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

[Authorize]
public partial class DisplayJobHistory
{
    [Parameter]
    public List<JobHistoryListItemDto> History { get; set; } = new();

    [Parameter]
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// The manager is replaced on each parameter set rather than cleared, so a replay still running
    /// from earlier parameters can tell by reference that it is stale.
    /// </summary>
    private BlockManager _mgr = new BlockManager();

    protected override void OnParametersSet()
    {
        base.OnInitialized();

        // When the history is empty, Instance stays empty, and the asynchronous replay returns
        // before using it.
        _mgr = new BlockManager();
        _mgr.Name = Name;
        if (!History.Any())
            return;
        // The first item in list order, not the one with the lowest sequence number, fixes the
        // instance; events of any other instance end the replay.
        _mgr.Instance =  History.First().HistoryDetail.InstanceId;

    }
    /// <summary>The asynchronous parameters set.</summary>
    /// <returns>A Task.</returns>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (!History.Any())
            return;

        // The sequence is sorted and copied to a list before the first await. Replay stops at the
        // first event whose InstanceId differs from the manager's, or once new parameters have
        // replaced the manager, so any events after it are never shown.
        var mgr = _mgr;
        foreach (var item in History.OrderBy(x => x.HistoryDetail.SequenceNumber).ToList())
        {
            VHistoryAllDto hist = item.HistoryDetail;
            if (!ReferenceEquals(mgr, _mgr) || hist.InstanceId != _mgr.Instance)
                return;

            Console.WriteLine($"DisplayJobHistory {hist.InstanceId} {hist.SequenceNumber} {hist.EventType} {hist.Name}");

            // Event type strings are matched exactly. Unknown types fall to default and only
            // advance open tasks' times and redraw.
            switch (hist.EventType)
            {
                case "OrchestratorStarted":
                    _mgr.OrcStarted(hist.Timestamp.ToLocalTime());
                    break;

                case "OrchestratorCompleted":
                    _mgr.OrcCompleted(hist.Timestamp.ToLocalTime());
                    break;

                case "ExecutionStarted":
                    _mgr.ExecutionStarted(hist.Timestamp.ToLocalTime());
                    break;

                case "ExecutionCompleted":
                    _mgr.ExecutionCompleted(hist.Timestamp.ToLocalTime());
                    break;

                case "EventRaised":
                case "EventSent":
                    // Only payloads that parse as a LogEntry are kept; blank or malformed JSON is
                    // skipped without an error.
                    var logEntry = LogEntry.FromJson(hist.Payload);
                    if (logEntry == null)
                        break;
                    _mgr.LogEntries.Add(logEntry);
                    break;

                case "SubOrchestrationInstanceCreated":
                    // A missing name becomes an empty string and a missing TaskId becomes 0, so
                    // completions for id-less tasks all match whichever task with id 0 is found
                    // first.
                    _mgr.StartSubOrchestration(hist.Name ?? string.Empty, hist.Timestamp.ToLocalTime(), hist.TaskId ?? 0, hist.Payload);
                    break;

                case "SubOrchestrationInstanceCompleted":
                    _mgr.EndSubOrchestration(hist.Timestamp.ToLocalTime(), hist.TaskId ?? 0, hist.Payload);
                    break;

                case "TimerCreated":
                    // A timer without VisibleTime is treated as expiring at the moment it was
                    // created.
                    _mgr.TimerStarted(hist.Timestamp.ToLocalTime(), hist.VisibleTime?.ToLocalTime() ?? hist.Timestamp.ToLocalTime());
                    break;

                case "TimerFired":
                    _mgr.TimerEnded(hist.Timestamp.ToLocalTime());
                    break;

                case "TaskScheduled":
                    _mgr.StartActivity(hist.Name ?? string.Empty, hist.Timestamp.ToLocalTime(), hist.TaskId ?? 0, hist.Payload);
                    Console.WriteLine($"TaskScheduled {hist.InstanceId} {hist.SequenceNumber} {hist.Name} {hist.TaskId} ");
                    break;

                case "TaskCompleted":
                    _mgr.EndActivity(hist.Timestamp.ToLocalTime(), hist.TaskId ?? 0, hist.Payload);
                    Console.WriteLine($"TaskExit  {hist.InstanceId} {hist.SequenceNumber} {hist.TaskId} ");
                    break;

                default:
                    break;
            }
            // Runs after every event, including unrelated ones, so each still-active task's Last
            // follows the current event time during replay.
            _mgr.UpdateTime(hist.Timestamp.ToLocalTime());
            // InvokeAsync runs StateHasChanged on the renderer's context, and the 100 ms delay
            // after it paces the replay; for example, 50 events take about five seconds.
            await InvokeAsync(StateHasChanged);

            await Task.Delay(100);
        }
    }


    /// <summary>
    /// Groups every scheduling of one name and kind; an activity and a sub-orchestration with the
    /// same name form separate blocks.
    /// </summary>
    private class BlockItem
    {
        public bool Sleeping { get; set; }

        public bool Activity  { get; set; }

        public string Name { get; set; } = string.Empty;

        public List<TaskItem> Tasks { get; set; } = new();

        public int Executions => Tasks.Count;

        /// <summary>
        /// Min and Max throw on an empty Tasks list, but blocks are only created together with
        /// their first task.
        /// </summary>
        public DateTime First => this.Tasks.Min(x => x.First);

        public DateTime Last => this.Tasks.Max(x => x.Last);

        /// <summary>
        /// Span from the earliest start to the latest end. Two tasks running 10:00:00–10:00:30 and
        /// 10:00:10–10:00:40 give TimeSecs 40 but TotalTimeSecs 60.
        /// </summary>
        public int TimeSecs => (int)Last.Subtract(First).TotalSeconds;

        public int TotalTimeSecs => Tasks.Sum(x => x.TotalTimeSecs);

        public int ActiveTasks => Tasks.Count(x => x.Active);

        public int TotalTasks => Tasks.Count();

        public int SuccessTasks => Tasks.Count();
        public int FailedTasks => 0;

        public bool Active => Tasks.Any(x => x.Active);

        public string Color => Activity ? "blue" : "green";
    }

    /// <summary>
    /// One scheduling keyed by the history TaskId; First is the schedule time, and Last moves with
    /// UpdateTime while Active and is fixed at completion.
    /// </summary>
    private class TaskItem
    {
        public int TaskId { get; set; }

        public DateTime First;

        public DateTime Last;

        public bool Active;

        /// <summary>
        /// The int cast truncates, so 2.9 seconds counts as 2.
        /// </summary>
        public int TotalTimeSecs => (int)Last.Subtract(First).TotalSeconds;


        public string? inputPayload { get; set; }

        public string? outputPayload { get; set; }
    }

    /// <summary>
    /// Accumulates replay state for one instance. It expects events in sequence order, since
    /// completions look up tasks created by earlier scheduling events.
    /// </summary>
    private  class BlockManager
    {
        public string Instance { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public List<BlockItem> Blocks { get; set; }  = new();

        public List<LogEntry> LogEntries { get; set; } = new();

        /// <summary>
        /// Incremented once per OrchestratorStarted event.
        /// </summary>
        public int OrchestrationExecutionCount = 0;

        public DateTime Started { get; set; }

        public DateTime LastUpdated { get; set; }

        public int TimeSec => (int)LastUpdated.Subtract(Started).TotalSeconds;

        public bool Active { get; set; }

        public bool OrchestrationActive = false;

        public bool Sleeping  { get; set; }
        public DateTime SleepFrom  { get; set; }
        public DateTime SleepUntil { get; set; }

        public int ActiveTasks => Blocks.Sum(x => x.ActiveTasks);

        public int SuccessTasks => Blocks.Sum(x => x.SuccessTasks);
        public int FailedTasks => Blocks.Sum(x => x.FailedTasks);


        /// <summary>
        /// Overwrites Started unconditionally, whereas OrcStarted only fills it while it is still
        /// DateTime.MinValue, so the execution start time wins whenever it is present.
        /// </summary>
        public void ExecutionStarted(DateTime started)
        {
            Started = started;
            LastUpdated = started;
            Active = true;
            Sleeping = false;
        }
        public void ExecutionCompleted(DateTime time)
        {
            LastUpdated = time;
            Active = false;
            Sleeping = false;
        }
        
        public void OrcStarted(DateTime started)
        {
            if (Started == DateTime.MinValue)
                Started = started;
            LastUpdated = started;
            OrchestrationActive = true;
            OrchestrationExecutionCount++;
        }
        public void OrcCompleted(DateTime time)
        {
            LastUpdated = time;
            OrchestrationActive = false;
        }

        /// <summary>
        /// A new timer marks the orchestrator idle and sleeping, and SleepFrom and SleepUntil keep
        /// the wait window.
        /// </summary>
        public void TimerStarted(DateTime time, DateTime expiry)
        {
            LastUpdated = time;
            OrchestrationActive = false;
            Sleeping = true;
            SleepFrom = time;
            SleepUntil = expiry;
        }

        /// <summary>
        /// Clears Sleeping but leaves OrchestrationActive false until the next OrchestratorStarted.
        /// </summary>
        public void TimerEnded(DateTime time)
        {
            LastUpdated = time;
            Sleeping = false;
        }

        public void StartActivity(string name, DateTime started,int taskId, string payload)
        {
            // Reuses an existing activity block of that name, so repeated calls to one activity
            // add tasks to a single block.
            var block = Blocks.FirstOrDefault(x => x.Name == name && x.Activity);

            if (block == null)
            {
                block = new BlockItem()
                    {
                        Name = name, Activity = true
                    };
                Blocks.Add(block);
            }
            block.Tasks.Add(new TaskItem()
            {
                TaskId = taskId,
                First = started,
                Last = started,
                Active = true,
            });
        }
        public void StartSubOrchestration(string name, DateTime started, int taskId, string payload)
        {
            var block = Blocks.FirstOrDefault(x => x.Name == name && !x.Activity);

            if (block == null)
            {
                block = new BlockItem()
                {
                    Name = name,
                    Activity = false
                };
                Blocks.Add(block);
            }
            block.Tasks.Add(new TaskItem()
            {
                TaskId = taskId,
                First = started,
                Last = started,
                Active = true,
            });
        }

        public void EndSubOrchestration(DateTime completed, int taskId, string payload)
        {
            // Matches on TaskId alone across blocks of both kinds and takes the first hit in block
            // then task order. An unknown id is ignored.
            var item = Blocks.SelectMany(x => x.Tasks, (x, y) => new {x , y}).Where(xy => xy.y.TaskId == taskId).FirstOrDefault();
            if (item == null)
                return;
            item.y.Active = false;
            item.y.outputPayload = payload;
            item.y.Last = completed;
        }

        /// <summary>
        /// Behaves the same way as EndSubOrchestration, including the TaskId-only lookup.
        /// </summary>
        public void EndActivity(DateTime completed, int taskId, string payload)
        {
            var item = Blocks.SelectMany(x => x.Tasks, (x, y) => new { x, y }).Where(xy => xy.y.TaskId == taskId).FirstOrDefault();
            if (item == null)
                return;
            item.y.Active = false;
            item.y.outputPayload = payload;
            item.y.Last = completed;
        }

        /// <summary>
        /// Only tasks still Active are moved; completed tasks keep their completion time.
        /// </summary>
        public void UpdateTime(DateTime time)
        {
            foreach (var item in Blocks)
            {
                var openTasks = item.Tasks.Where(x => x.Active);
                foreach (var b in openTasks)
                    b.Last = time;
            }
        }
    }

    /// <summary>
    /// Deserialized from event payloads by System.Text.Json with default options, so JSON property
    /// names must match these names case-sensitively.
    /// </summary>
    private class LogEntry
    {
        public int LogLevel { get; set; } 

        public DateTime TimeStamp { get; set; } 

        public string ActivityName { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

// Parse the string into a LogEntry object (returns null if invalid)
        public static LogEntry? FromJson(string jsonString)
        {
            if (String.IsNullOrWhiteSpace(jsonString))
                return null;

            // Any deserialization exception yields null, and a JSON literal null also yields null.
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<LogEntry>(jsonString);
            }
            catch
            {
                return null;
            }
        }
    }
}
