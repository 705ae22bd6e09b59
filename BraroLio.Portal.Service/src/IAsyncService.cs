/*
 * Entry point for background work: submitting download requests, starting, cancelling and checking
 * file request processing, managing named job instances by id (start, suspend, resume, purge), and
 * starting the nomination notification process.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Service;

/// <summary>
/// How a submitted download request is to be handled; SubmitDownloadRequest defaults to
/// Immediately.
/// </summary>
public enum AsyncServiceProcessPriority
{
    Immediately,
    Queue,
    Synchronous
}

public interface IAsyncService
{
    Task<string> SubmitDownloadRequest(FileRequestItem fileRequestItem,
        AsyncServiceProcessPriority asyncServiceProcessPriority = AsyncServiceProcessPriority.Immediately);

    Task<string> StartProcessingFileRequestAsync(int fileRequestId);

    Task CancelJobAsync(string orchestrationId);

    Task<FileRequestStatusModel> GetStatusAsync(int fileRequestId);

    // Process Manager Job
    Task<string> StartJobInstance<T>(string jobName, T input);

    Task<string> StartJobInstance(string jobName, string input);

    Task SuspendJobInstance(string instanceId);

    Task ResumeJobInstance(string instanceId);

    Task PurgeJobInstance(string instanceId);

    Task StartNominationNotificationProcessAsync(int contractNominationId, int softLockedDuration = 0,
        bool isAssigneeChanged = false);
}
