/*
 * Shows the details of one async job instance in a Blazor page: it loads the job by id, turns its
 * event history into a table of child activities and jobs plus a log list, and offers run-control
 * actions. ShowJob is the central path: it fetches the details, rebuilds the derived lists with
 * CreateChildItems, re-renders, and then starts a 10-second polling timer only if the job is
 * running. TimerRefresh repeats the fetch off the render thread and applies the result through
 * InvokeAsync, and it drops the result if the shown job or the timer has changed in the meantime.
 * The rerun, suspend, resume and terminate actions each check their Disabled property, set a
 * processing flag, call the API and then reload the job. Dispose stops the timer.
 */
using FluentValidation;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using MudBlazor;
using System.Timers;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.Replications;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs;

#pragma warning disable BL0005 // Component parameter should not be set outside of its component.

[Authorize]
public partial class ReplicationJobDetail : IDisposable
{
    /// <summary>
    /// This is only the starting id. Parent and child navigation replace jobDetails without
    /// changing this parameter, so Refresh prefers the loaded job's id.
    /// </summary>
    [Parameter] public string InstanceId { get; set; } = string.Empty;
    [Inject] private AlsalioPortalService PortalService { get; set; } = null!;
    [Inject] private IDialogService Dialog { get; set; } = null!;

    /// <summary>
    /// Each flag is true while no job is loaded yet or while the matching payload is null or empty.
    /// </summary>
    private bool InputLinkDisabled => string.IsNullOrEmpty(jobDetails?.ActualInput);
    private bool OutputLinkDisabled => string.IsNullOrEmpty(jobDetails?.OutputPayload);
    private bool StatusLinkDisabled => string.IsNullOrEmpty(jobDetails?.CustomStatusPayload);
    /// <summary>
    /// Gives a preview of the input by passing it through MaxLength(20). It falls back to the
    /// placeholder when no job is loaded or the input is null or whitespace.
    /// </summary>
    private string InputPayload
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(jobDetails?.ActualInput))
            {
                return jobDetails.ActualInput.MaxLength(20);
            }
            return "No input";
        }
    }
    private string OutputPayload
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(jobDetails?.OutputPayload))
            {
                return jobDetails.OutputPayload.MaxLength(20);
            }
            return "No input";
        }
    }
    private string StatusPayload
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(jobDetails?.CustomStatusPayload))
            {
                return jobDetails.CustomStatusPayload.MaxLength(20);
            }
            return "No input";
        }
    }
    /// <summary>
    /// Opens the full payload in the code dialog. The only check is for null, so an empty payload
    /// still opens an empty dialog.
    /// </summary>
    private void ShowInput()
    {
        if (jobDetails?.ActualInput != null)
        {
            OpenCodeDialog(jobDetails.ActualInput, "Input Payload");
        }
    }
    private void ShowOutput()
    {
        if (jobDetails?.OutputPayload != null)
        {
            OpenCodeDialog(jobDetails.OutputPayload, "Output Payload");
        }
    }
    private void ShowStatus()
    {
        if (jobDetails?.CustomStatusPayload != null)
        {
            OpenCodeDialog(jobDetails.CustomStatusPayload, "Custom Status");
        }
    }

    /// <summary>
    /// The caller supplies the text, so the dialog gets only a generic title and not the child's
    /// name.
    /// </summary>
    private void ShowChildInput(string code)
    {
        OpenCodeDialog(code, "Input");
    }
    private void ShowChildOutput(string code)
    {
        OpenCodeDialog(code, "Output");
    }

    /// <summary>
    /// Passes the text as DiagShowCode's Code parameter and opens the dialog full width at the top
    /// centre. The returned reference is discarded, so nothing here waits for the dialog or reads
    /// its result.
    /// </summary>
    private void OpenCodeDialog(string code, string title)
    {
        var parameters = new DialogParameters<DiagShowCode>
        {
            { x => x.Code, code }
        };
        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            FullWidth = true,
            Position = DialogPosition.TopCenter
        };
        var _ = Dialog.Show<DiagShowCode>(title, parameters, options);
    }

    /// <summary>
    /// Stays null until the first load completes, which is why every computed property and action
    /// checks it for null.
    /// </summary>
    private Model.Models.Replications.JobInstanceDataDto? jobDetails;
    /// <summary>
    /// There is at most one live polling timer. ShowJob and TimerRefresh dispose it and set it to
    /// null, and TimerRefresh compares against a captured reference to spot a timer that has been
    /// replaced.
    /// </summary>
    private System.Threading.Timer? timer = null;
    /// <summary>
    /// Both lists are replaced as a whole by CreateChildItems, never edited in place. If a reload
    /// has an empty history, they keep their previous contents.
    /// </summary>
    private List<ChildItem> subTasks = new();
    private List<LogItem> logItems = new();
    /// <summary>
    /// Runs every time the parameters are set, so a new InstanceId reloads the job and resets
    /// polling.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnInitializedAsync();
        await ShowJob(InstanceId);
    }
    /// <summary>
    /// The steps run in order: fetch, rebuild lists, render, then reset the timer. The old timer is
    /// disposed before the running check, so moving from a running job to a finished one stops the
    /// polling. With a due time and period of 10000 ms, the first tick comes 10 seconds after the
    /// load. The timer callback never reads the AutoResetEvent passed as its state.
    /// </summary>
    private async Task ShowJob(string instanceId)
    {
        jobDetails = await PortalService.Api.Core.AsyncJob.GetJobInstanceDetail(instanceId);
        CreateChildItems();
        await InvokeAsync(StateHasChanged);
        if (timer != null)
        {
            timer.Dispose();
            timer = null;
        }
        if (jobDetails.IsRunning)
        {
            timer = new System.Threading.Timer(async (stateInfo) => await TimerRefresh(), new System.Threading.AutoResetEvent(false), 10000, 10000);
        }
    }

    /// <summary>
    /// Reloads the job currently on screen. After a move to a parent or child job, or after a rerun
    /// replaced jobDetails, it stays on that job and does not go back to the parameter.
    /// </summary>
    private async Task Refresh()
    {
        await ShowJob(jobDetails?.InstanceId ?? InstanceId);
    }
    /// <summary>
    /// Runs on a timer thread. It captures the job id and the timer before the awaited fetch, so
    /// the check inside InvokeAsync can tell whether the user moved to another job or ShowJob
    /// started a new timer while the request was pending. When the fresh details show the job is no
    /// longer running, the timer is disposed and polling ends. Any exception from the fetch or the
    /// update is caught and ignored, so the screen keeps its last state and the next tick tries
    /// again.
    /// </summary>
    private async Task TimerRefresh()
    {
        if (jobDetails == null)
        {
            return;
        }
        try
        {
            var instanceId = jobDetails.InstanceId;
            var currentTimer = timer;
            var details = await PortalService.Api.Core.AsyncJob.GetJobInstanceDetail(instanceId);
            await InvokeAsync(async () =>
            {
                // A tick that belongs to a job or timer that has since been replaced is dropped.
                if (timer != currentTimer || jobDetails?.InstanceId != instanceId)
                {
                    return;
                }
                jobDetails = details;
                CreateChildItems();
                StateHasChanged();
                if (!jobDetails.IsRunning && timer != null)
                {
                    await timer.DisposeAsync();
                    timer = null;
                }
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Loads the parent job into the same view. It does nothing for a job with no parent id.
    /// </summary>
    private async Task NavToParent()
    {
        if (!string.IsNullOrWhiteSpace(jobDetails?.ParentInstanceId))
        {
            await ShowJob(jobDetails.ParentInstanceId);
        }
    }

    /// <summary>
    /// Only ChildJob rows navigate. An Activity row's Instance is a "Task#n" label and not a job
    /// instance id.
    /// </summary>
    private async Task ShowChildDetail(ChildItem item)
    {
        if (item.Type == "ChildJob")
        {
            await ShowJob(item.Instance);
        }
    }

    /// <summary>
    /// Walks the history in its stored order. Each start event is paired with the first later entry
    /// (higher SequenceNumber) that has the matching end type and the same TaskId. For example,
    /// TaskScheduled at sequence 3 with TaskId 1 and TaskCompleted at sequence 7 with TaskId 1 and
    /// Success null give an Activity row marked Completed, with LastUpdatedTimeUtc taken from the
    /// sequence-7 entry. Each pairing scans the whole history again, so the work grows with the
    /// square of the history length.
    /// </summary>
    private void CreateChildItems()
    {
        if (jobDetails != null && jobDetails.History is { Count: > 0 })
        {
            var tasks = new List<ChildItem>();
            // Still-running items use the timestamp of the last history entry as their end time.
            // Their duration therefore grows with each poll.
            var lastHistory = jobDetails.History.Last();
            // This local list shadows the field of the same name. The field is assigned only at
            // the end, through this.logItems.
            var logItems = new List<LogItem>();
            foreach (var child in jobDetails.History)
            {
                switch (child.EventType)
                {
                    case "TaskScheduled":
                        logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Activity {child.Name} scheduled", TimeStamp = child.Timestamp });
                        var item = new ChildItem
                        {
                            Type = "Activity",
                            Name = child.Name ?? string.Empty,
                            CreatedTimeUtc = child.Timestamp,
                            SequenceNumber = child.SequenceNumber,
                            TaskNumber = (child.TaskId ?? default),
                            Instance = $"Task#{child.TaskId ?? default}",
                            Input = child.TaskInput
                        };
                        var completedHistory = jobDetails.History.FirstOrDefault(x => x.SequenceNumber > child.SequenceNumber && x.EventType == "TaskCompleted" && x.TaskId == child.TaskId);
                        if (completedHistory != null)
                        {
                            item.LastUpdatedTimeUtc = completedHistory.Timestamp;
                            // A completion entry with no Success value counts as a success.
                            item.RuntimeStatus = completedHistory.Success ?? true ? "Completed" : "Failed";
                            item.Message = completedHistory.ErrorMessage ?? string.Empty;
                            item.Output = completedHistory.TaskOutput;

                            if (completedHistory.Success ?? true)
                            {
                                logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Activity {child.Name} completed", TimeStamp = completedHistory.Timestamp });
                            }
                            else
                            {
                                logItems.Add(new LogItem { LogLevel = LogLevel.Error, Message = $"Activity {child.Name} failed: {item.Message}", TimeStamp = completedHistory.Timestamp });
                            }
                        }
                        else
                        {
                            // With no completion entry, the activity's status comes from the whole
                            // job. A failed job marks it Failed at the job's last update, a
                            // running job marks it Running up to the latest history entry, and any
                            // other state marks it Completed at the job's last update.
                            if (jobDetails.IsFailed)
                            {
                                item.LastUpdatedTimeUtc = jobDetails.LastUpdatedTimeUtc;
                                item.RuntimeStatus = "Failed";
                            }
                            else if (jobDetails.IsRunning)
                            {
                                item.LastUpdatedTimeUtc = lastHistory.Timestamp;
                                item.RuntimeStatus = "Running";
                            }
                            else
                            {
                                item.LastUpdatedTimeUtc = jobDetails.LastUpdatedTimeUtc;
                                item.RuntimeStatus = "Completed";
                            }
                        }
                        tasks.Add(item);
                        break;
                    case "SubOrchestrationInstanceCreated":
                        logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Job {child.Name} scheduled", TimeStamp = child.Timestamp });
                        var jitem = new ChildItem
                        {
                            Type = "ChildJob",
                            Name = child.Name ?? string.Empty,
                            CreatedTimeUtc = child.Timestamp,
                            SequenceNumber = child.SequenceNumber,
                            TaskNumber = (child.TaskId ?? default),
                            Instance = child.ChildInstanceId ?? string.Empty,
                            Input = child.JobInput
                        };
                        // Both end events are looked up. A completion entry takes precedence over
                        // a failure entry, and a completion whose Success is false also gives
                        // Failed.
                        var jcompletedHistory = jobDetails.History.FirstOrDefault(x => x.SequenceNumber > child.SequenceNumber && x.EventType == "SubOrchestrationInstanceCompleted" && x.TaskId == child.TaskId);
                        var jfailedHistory = jobDetails.History.FirstOrDefault(x => x.SequenceNumber > child.SequenceNumber && x.EventType == "SubOrchestrationInstanceFailed" && x.TaskId == child.TaskId);
                        if (jcompletedHistory != null)
                        {
                            jitem.LastUpdatedTimeUtc = jcompletedHistory.Timestamp;
                            jitem.RuntimeStatus = jcompletedHistory.Success ?? true ? "Completed" : "Failed";
                            jitem.Message = jcompletedHistory.ErrorMessage ?? string.Empty;
                            jitem.Output = jcompletedHistory.JobOutput;

                            if (jcompletedHistory.Success ?? true)
                            {
                                logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Job {child.Name} completed", TimeStamp = jcompletedHistory.Timestamp });
                            }
                            else
                            {
                                logItems.Add(new LogItem { LogLevel = LogLevel.Error, Message = $"Job {child.Name} failed: {jitem.Message}", TimeStamp = jcompletedHistory.Timestamp });
                            }
                        }
                        else if (jfailedHistory != null)
                        {
                            jitem.LastUpdatedTimeUtc = jfailedHistory.Timestamp;
                            jitem.RuntimeStatus = "Failed";
                            jitem.Message = jfailedHistory.ErrorMessage ?? string.Empty;
                            jitem.Output = jfailedHistory.JobOutput;
                            logItems.Add(new LogItem { LogLevel = LogLevel.Error, Message = $"Job {child.Name} failed: {jitem.Message}", TimeStamp = jfailedHistory.Timestamp });
                        }
                        else
                        {
                            // Unlike activities, the parent job's state is not checked here. A
                            // child job with no end event shows as Running even after the parent
                            // has ended.
                            jitem.LastUpdatedTimeUtc = lastHistory.Timestamp;
                            jitem.RuntimeStatus = "Running";
                        }
                        tasks.Add(jitem);
                        break;
                    case "TimerCreated":
                        // The shown duration is VisibleTime minus the creation timestamp. When
                        // VisibleTime is null this gives a zero span.
                        logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Timer started for {(child.VisibleTime ?? child.Timestamp).Subtract(child.Timestamp).Humanize()}", TimeStamp = child.Timestamp });
                        if (jobDetails.History.FirstOrDefault(x => x.SequenceNumber > child.SequenceNumber && x.EventType == "TimerFired" && x.TaskId == child.TaskId) != null)
                        {
                            logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Timer completed", TimeStamp = child.Timestamp });
                        }
                        break;
                    case "EventRaised":
                        // Events named "LOG" carry their own level and text, which default to
                        // Information and an empty message.
                        if (child.Name == "LOG")
                        {
                            logItems.Add(new LogItem { LogLevel = child.LogLevel ?? LogLevel.Information, Message = child.LogText ?? string.Empty, TimeStamp = child.Timestamp });
                        }
                        else
                        {
                            logItems.Add(new LogItem { LogLevel = LogLevel.Information, Message = $"Event {child.Name} raised", TimeStamp = child.Timestamp });
                        }
                        break;
                }

            }

            // Rows are ordered by most recent update first, so running items (stamped with the
            // latest history time) rise to the top.
            subTasks = tasks.OrderByDescending(x => x.LastUpdatedTimeUtc).ToList();

            // Sorted newest first and capped at the 1000 most recent entries. The entries are
            // built during a single pass, so this sort is what brings them into time order.
            this.logItems = logItems.OrderByDescending(x => x.TimeStamp).Take(1000).ToList();
        }
    }

    /// <summary>
    /// One table row for an activity or a child job. Duration is the number of seconds from
    /// creation to last update. For a row created at 10:00:00 and updated at 10:01:30 it is 90.
    /// </summary>
    private class ChildItem
    {
        public string Type { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Instance { get; set; } = string.Empty;
        public string RuntimeStatus { get; set; } = string.Empty;
        public DateTime CreatedTimeUtc { get; set; }
        public DateTime LastUpdatedTimeUtc { get; set; }
        public double Duration => (LastUpdatedTimeUtc - CreatedTimeUtc).TotalSeconds;
        public string DurationTxt => (LastUpdatedTimeUtc - CreatedTimeUtc).Humanize();
        public string Message { get; set; } = string.Empty;
        public bool IsRunning => RuntimeStatus == "Running";
        /// <summary>
        /// Failed and Terminated count as both completed and failed. Only Completed counts as a
        /// success.
        /// </summary>
        public bool IsCompleted => RuntimeStatus == "Completed" || RuntimeStatus == "Failed" || RuntimeStatus == "Terminated";
        public bool IsFailed => RuntimeStatus == "Failed" || RuntimeStatus == "Terminated";
        public bool IsSuccess => RuntimeStatus == "Completed";
        public long SequenceNumber { get; set; }
        public int TaskNumber { get; set; }
        public string? Input { get; set; }
        public string? Output { get; set; }
    }

    /// <summary>
    /// One log line. Colour maps its level to a CSS colour name: Information is lime, Warning is
    /// yellow, Error and Critical are red, and everything else is white.
    /// </summary>
    private class LogItem
    {
        public string Message { get; set; } = string.Empty;
        public LogLevel LogLevel { get; set; }
        public string LogLevelStr => LogLevel.ToString();
        public DateTime TimeStamp { get; set; }
        public string Colour()
        {
            return LogLevel switch
            {
                LogLevel.Trace => "white",
                LogLevel.Debug => "white",
                LogLevel.Information => "lime",
                LogLevel.Warning => "yellow",
                LogLevel.Error => "red",
                LogLevel.Critical => "red",
                LogLevel.None => "white",
                _ => "white",
            };
        }
    }

    /// <summary>
    /// Every read builds a new delegate. The checks run in order success, failed, running, so a
    /// Terminated row gets the error colour and any unknown status gets a plain white background.
    /// </summary>
    private Func<ChildItem, string> StatusCellStyleFunction
    {
        get
        {
            return new Func<ChildItem, string>(x =>
            {
                var style = "";
                if (x.IsSuccess)
                {
                    style += "background-color:var(--mud-palette-success-lighten);color:white";
                }
                else if (x.IsFailed)
                {
                    style += "background-color:var(--mud-palette-error-lighten);color:white";
                }
                else if (x.IsRunning)
                {
                    style += "background-color:var(--mud-palette-info-lighten);color:white";
                }
                else
                {
                    style += "background-color:White";
                }
                return style;
            });
        }
    }

    /// <summary>
    /// Disposes the polling timer so no further ticks are scheduled once the component goes away.
    /// </summary>
    public void Dispose()
    {
        if (timer != null)
        {
            timer.Dispose();
        }
    }
    /// <summary>
    /// Each flag is true while its action runs, so the matching Disabled property blocks a second
    /// click. The action resets it afterwards, whether the call succeeded or failed.
    /// </summary>
    public bool reRunProcessing = false;
    public bool suspendProcessing = false;
    public bool resumeProcessing = false;
    public bool terminateProcessing = false;
    public bool clearHistoryProcessing = false;
    /// <summary>
    /// Rerun is allowed only for completed jobs, suspend only for running jobs and resume only for
    /// suspended jobs.
    /// </summary>
    public bool ReRunDisabled => jobDetails == null || !jobDetails.IsCompleted || reRunProcessing;
    public bool SuspendDisabled => jobDetails == null || !jobDetails.IsRunning || suspendProcessing;
    public bool ResumeDisabled => jobDetails == null || !jobDetails.IsSuspended || resumeProcessing;
    public bool TerminateDisabled
    {
        get
        {
            // Terminate is allowed for running or suspended jobs while no terminate is in
            // progress. In every other case it is disabled.
            return jobDetails != null && (jobDetails.IsRunning || jobDetails.IsSuspended) ? terminateProcessing : true;
        }
    }
    public bool ClearHistoryDisabled => true;

    /// <summary>
    /// The API returns the details of the rerun job. These replace jobDetails before the one-second
    /// delay and the Refresh, so Refresh loads by the returned InstanceId and the view follows the
    /// new run. A null result or an exception shows the same error box.
    /// </summary>
    public async Task ReRun()
    {
        if(ReRunDisabled)
        {
            return;
        }
        reRunProcessing = true;
        if (jobDetails != null)
        {
            try
            {
                var result = await PortalService.Api.Core.AsyncJob.RerunJobInstance(jobDetails.InstanceId);
                if (result != null)
                {
                    jobDetails = result;
                    await Task.Delay(1000);
                    await Refresh();
                }
                else
                {
                    await ShowErrorMessage("job could not be started");
                }
            }
            catch (Exception)
            {
                await ShowErrorMessage("job could not be started");
            }
        }
        reRunProcessing = false;
    }

    /// <summary>
    /// Sends the suspend request, waits 1000 ms, then reloads the job so the buttons and status
    /// reflect its new state. Any failure shows an error box and leaves the current details
    /// unchanged.
    /// </summary>
    public async Task SuspendJob()
    {
        if(SuspendDisabled)
        {
            return;
        }
        suspendProcessing = true;
        if (jobDetails != null)
        {
            try
            {
                await PortalService.Api.Core.AsyncJob.SuspendJobInstance(jobDetails.InstanceId);
                await Task.Delay(1000);
                await Refresh();
            }
            catch (Exception)
            {
                await ShowErrorMessage("job could not be suspended");
            }
        }
        suspendProcessing = false;
    }

    /// <summary>
    /// Works the same way as SuspendJob, but with the resume call.
    /// </summary>
    public async Task ResumeJob()
    {
        if(ResumeDisabled)
        {
            return;
        }
        resumeProcessing = true;
        if (jobDetails != null)
        {
            try
            {
                await PortalService.Api.Core.AsyncJob.ResumeJobInstance(jobDetails.InstanceId);
                await Task.Delay(1000);
                await Refresh();
            }
            catch (Exception)
            {
                await ShowErrorMessage("job could not be resumed");
            }
        }
        resumeProcessing = false;
    }

    /// <summary>
    /// Works the same way as SuspendJob, but with the terminate call.
    /// </summary>
    public async Task TerminateJob()
    {
        if(TerminateDisabled)
        {
            return;
        }
        terminateProcessing = true;
        if (jobDetails != null)
        {
            try
            {
                await PortalService.Api.Core.AsyncJob.TerminateJobInstance(jobDetails.InstanceId);
                await Task.Delay(1000);
                await Refresh();
            }
            catch (Exception)
            {
                await ShowErrorMessage("job could not be stopped");
            }
        }
        terminateProcessing = false;
    }

    /// <summary>
    /// Follows the same guard, flag and error pattern as the other actions, but reloads straight
    /// away with no delay.
    /// </summary>
    public async Task PurgeJobHistory()
    {
        if(ClearHistoryDisabled)
        {
            return;
        }
        clearHistoryProcessing = true;
        if (jobDetails != null)
        {
            try
            {
                await PortalService.Api.Core.AsyncJob.PurgeJobInstance(jobDetails.InstanceId);
                await Refresh();
            }
            catch (Exception)
            {
                await ShowErrorMessage("job history could not be purged");
            }
        }
        clearHistoryProcessing = false;
    }

    /// <summary>
    /// Waits until the user closes the message box, which Escape can also do, and then re-renders
    /// so any reset processing flag shows up.
    /// </summary>
    private async Task ShowErrorMessage(string message)
    {
        await Dialog.ShowMessageBox(new MessageBoxOptions { Title = "Error", Message = message }, new()
        {
            Position = DialogPosition.Center,
            CloseOnEscapeKey = true,
        });
        await InvokeAsync(StateHasChanged);
    }
}
