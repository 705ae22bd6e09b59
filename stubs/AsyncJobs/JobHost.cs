// STAND-IN: replaces the orchestration service that runs the portal's durable jobs (file requests,
// nomination notifications, named jobs) in production. Here the jobs run in the server's own process:
// each started instance is kept in memory (id, name, input, status, output) and a hosted background
// service works the queue one instance at a time, each in its own service scope.
using System.Collections.Concurrent;
using System.Threading.Channels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BraroLio.Stubs.AsyncJobs;

public enum JobStatus
{
    Pending,
    Running,
    Completed,
    Failed,
    Suspended,
    Terminated
}

/// <summary>
/// A job's work: the scope's services, the instance's input (JSON) and the cancellation raised when
/// the instance is terminated; returns the instance's output.
/// </summary>
public delegate Task<string?> JobWork(IServiceProvider services, string input, CancellationToken cancel);

public class JobInstance
{
    public string InstanceId { get; init; } = Guid.NewGuid().ToString("N");
    public string Name { get; init; } = string.Empty;
    public string Input { get; init; } = string.Empty;
    public JobStatus Status { get; internal set; } = JobStatus.Pending;
    public string? Output { get; internal set; }
    public DateTime CreatedTimeUtc { get; init; } = DateTime.UtcNow;
    public DateTime LastUpdatedTimeUtc { get; internal set; } = DateTime.UtcNow;
    /// <summary>The instance is not started before this time.</summary>
    public DateTime StartAtUtc { get; init; } = DateTime.UtcNow;

    internal CancellationTokenSource Cancel { get; } = new();
    internal TaskCompletionSource Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal void Set(JobStatus status, string? output = null)
    {
        Status = status;
        if (output != null) Output = output;
        LastUpdatedTimeUtc = DateTime.UtcNow;
    }
}

/// <summary>
/// The job instances and their queue. Jobs are looked up by name; an instance of a name with no job
/// is recorded as failed.
/// </summary>
public class JobHost(IReadOnlyDictionary<string, JobWork> jobs)
{
    private readonly ConcurrentDictionary<string, JobInstance> _instances = new();
    private readonly Channel<JobInstance> _queue = Channel.CreateUnbounded<JobInstance>();

    public IEnumerable<JobInstance> Instances => _instances.Values.OrderBy(i => i.CreatedTimeUtc);

    public JobInstance Get(string instanceId) =>
        _instances.TryGetValue(instanceId, out var instance)
            ? instance
            : throw new ArgumentOutOfRangeException(nameof(instanceId), $"Instance {instanceId} not found");

    public JobInstance Start(string name, string input, TimeSpan delay = default)
    {
        var instance = new JobInstance { Name = name, Input = input, StartAtUtc = DateTime.UtcNow + delay };
        _instances[instance.InstanceId] = instance;
        if (!jobs.ContainsKey(name))
        {
            instance.Set(JobStatus.Failed, $"No job named {name} runs here");
            instance.Done.TrySetResult();
        }
        else Enqueue(instance);
        return instance;
    }

    private void Enqueue(JobInstance instance)
    {
        var wait = instance.StartAtUtc - DateTime.UtcNow;
        if (wait <= TimeSpan.Zero) _queue.Writer.TryWrite(instance);
        else _ = Task.Delay(wait).ContinueWith(_ => _queue.Writer.TryWrite(instance));
    }

    /// <summary>
    /// Terminates a pending, suspended or running instance; a running one is asked to stop and is
    /// waited for, so what the caller stores afterwards is not overwritten by the job.
    /// </summary>
    public async Task TerminateAsync(string instanceId)
    {
        var instance = Get(instanceId);
        bool running;
        lock (instance)
        {
            if (instance.Status is JobStatus.Completed or JobStatus.Failed or JobStatus.Terminated) return;
            running = instance.Status == JobStatus.Running;
            instance.Set(JobStatus.Terminated, "Terminated");
            instance.Cancel.Cancel();
            if (!running) instance.Done.TrySetResult();
        }
        if (running) await instance.Done.Task;
    }

    /// <summary>A pending instance is held until resumed; in any other state nothing changes.</summary>
    public void Suspend(string instanceId)
    {
        var instance = Get(instanceId);
        lock (instance)
            if (instance.Status == JobStatus.Pending) instance.Set(JobStatus.Suspended);
    }

    public void Resume(string instanceId)
    {
        var instance = Get(instanceId);
        lock (instance)
        {
            if (instance.Status != JobStatus.Suspended) return;
            instance.Set(JobStatus.Pending);
        }
        Enqueue(instance);
    }

    /// <summary>Removes a finished instance; a pending, suspended or running one is refused.</summary>
    public void Purge(string instanceId)
    {
        var instance = Get(instanceId);
        if (instance.Status is JobStatus.Pending or JobStatus.Running or JobStatus.Suspended)
            throw new InvalidOperationException($"Instance {instanceId} is {instance.Status} and cannot be purged");
        _instances.TryRemove(instanceId, out _);
    }

    internal IAsyncEnumerable<JobInstance> Queue(CancellationToken stopping) => _queue.Reader.ReadAllAsync(stopping);

    internal async Task RunAsync(JobInstance instance, IServiceScopeFactory scopes, ILogger log)
    {
        lock (instance)
        {
            if (instance.Status != JobStatus.Pending) return;
            instance.Set(JobStatus.Running);
        }
        try
        {
            using var scope = scopes.CreateScope();
            var output = await jobs[instance.Name](scope.ServiceProvider, instance.Input, instance.Cancel.Token);
            lock (instance)
                if (instance.Status == JobStatus.Running) instance.Set(JobStatus.Completed, output);
        }
        catch (OperationCanceledException) when (instance.Cancel.IsCancellationRequested)
        {
        }
        catch (Exception e)
        {
            log.LogWarning(e, "Job {Name} {InstanceId} failed", instance.Name, instance.InstanceId);
            lock (instance)
                if (instance.Status == JobStatus.Running) instance.Set(JobStatus.Failed, e.Message);
        }
        finally
        {
            instance.Done.TrySetResult();
        }
    }

    /// <summary>Waits until the instance has finished (completed, failed or terminated).</summary>
    public Task WaitAsync(string instanceId) => Get(instanceId).Done.Task;
}

/// <summary>
/// Works the queue: one instance at a time, each in its own scope.
/// </summary>
public class JobWorker(JobHost host, IServiceScopeFactory scopes, ILogger<JobWorker> log) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            await foreach (var instance in host.Queue(stoppingToken))
                await host.RunAsync(instance, scopes, log);
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
    }
}
