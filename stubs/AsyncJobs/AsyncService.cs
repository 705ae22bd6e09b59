// STAND-IN: the orchestration service's client (IAsyncService, IRequestJobProvider) over the
// in-process JobHost. Its jobs: a file request (MasterService: sub-tasks, each child, then the
// request itself) and a nomination's notification e-mail; other job names have no job here.
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SendGrid.Helpers.Mail;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.FileCreationServices;
using static BraroLio.Portal.Service.ITemplateService;

namespace BraroLio.Stubs.AsyncJobs;

/// <summary>
/// A file request's job starts AsyncJobs:FileRequestDelaySeconds after it is made (the queue's latency:
/// the request is seen pending and can be cancelled before it runs).
/// </summary>
public class AsyncService(JobHost host, MasterService masterService, IConfiguration config) : IAsyncService, IRequestJobProvider
{
    public const string FileRequestJob = "ProcessFileRequest";
    public const string NominationNotificationJob = "NominationNotification";

    public record FileRequestInput(int FileRequestId);

    public record NominationNotificationInput(int ContractNominationId, int SoftLockedDuration, bool IsAssigneeChanged);

    public static IReadOnlyDictionary<string, JobWork> Jobs { get; } = new Dictionary<string, JobWork>
    {
        [FileRequestJob] = ProcessFileRequestAsync,
        [NominationNotificationJob] = NotifyNominationAsync,
    };

    /// <summary>
    /// A string is handed on as it stands, so input that is already JSON is not wrapped again in
    /// quotes, as JsonSerializer.Serialize would do with a string.
    /// </summary>
    private static string Json<T>(T value) => value as string ?? JsonSerializer.Serialize(value);

    public async Task<string> SubmitDownloadRequest(FileRequestItem fileRequestItem,
        AsyncServiceProcessPriority asyncServiceProcessPriority = AsyncServiceProcessPriority.Immediately)
    {
        var instance = host.Start(fileRequestItem.FileRequestType, Json(fileRequestItem));
        if (asyncServiceProcessPriority == AsyncServiceProcessPriority.Synchronous) await host.WaitAsync(instance.InstanceId);
        return instance.InstanceId;
    }

    public Task<string> StartProcessingFileRequestAsync(int fileRequestId) => CreateJobAsync(fileRequestId);

    /// <summary>
    /// GetValue falls back to 0 when AsyncJobs:FileRequestDelaySeconds is not set, and JobHost
    /// queues an instance with no wait at once.
    /// </summary>
    public Task<string> CreateJobAsync(int requestId) =>
        Task.FromResult(host.Start(FileRequestJob, Json(new FileRequestInput(requestId)),
            TimeSpan.FromSeconds(config.GetValue("AsyncJobs:FileRequestDelaySeconds", 0))).InstanceId);

    public Task CancelJobAsync(string orchestrationId) => host.TerminateAsync(orchestrationId);

    public Task CancelJob(string orchestrationId) => host.TerminateAsync(orchestrationId);

    public Task<FileRequestStatusModel> GetStatusAsync(int fileRequestId) => masterService.GetFileStatus(fileRequestId);

    /// <summary>The status of the request's latest job ("" when it has none).</summary>
    public Task<string> GetStatus(int fileRequestId) =>
        Task.FromResult(host.Instances.LastOrDefault(i => i.Name == FileRequestJob &&
            JsonSerializer.Deserialize<FileRequestInput>(i.Input)?.FileRequestId == fileRequestId)?.Status.ToString() ?? string.Empty);

    public Task<string> StartJobInstance<T>(string jobName, T input) => StartJobInstance(jobName, Json(input));

    public Task<string> StartJobInstance(string jobName, string input) => Task.FromResult(host.Start(jobName, input).InstanceId);

    public Task SuspendJobInstance(string instanceId)
    {
        host.Suspend(instanceId);
        return Task.CompletedTask;
    }

    public Task ResumeJobInstance(string instanceId)
    {
        host.Resume(instanceId);
        return Task.CompletedTask;
    }

    public Task PurgeJobInstance(string instanceId)
    {
        host.Purge(instanceId);
        return Task.CompletedTask;
    }

    /// <summary>The notification is sent softLockedDuration minutes from now (the nomination's soft-lock window).</summary>
    public Task StartNominationNotificationProcessAsync(int contractNominationId, int softLockedDuration = 0, bool isAssigneeChanged = false)
    {
        // A softLockedDuration of 0 or less gives a start time that has already passed, so the
        // notification is queued at once.
        host.Start(NominationNotificationJob, Json(new NominationNotificationInput(contractNominationId, softLockedDuration, isAssigneeChanged)),
            TimeSpan.FromMinutes(softLockedDuration));
        return Task.CompletedTask;
    }

    private static async Task<string?> ProcessFileRequestAsync(IServiceProvider services, string input, CancellationToken cancel)
    {
        var id = JsonSerializer.Deserialize<FileRequestInput>(input)!.FileRequestId;
        var repo = services.GetRequiredService<ICoreRepo>();
        // The creator stores this job's id on the request right after starting it: waiting for that
        // save keeps it from overwriting what the job stores. Only a pending request is worked.
        var stored = await StoredAsync(repo, id, cancel);
        // At most 50 checks, 100 ms apart, about five seconds in all; after that the pending check
        // below runs on whatever is stored.
        for (var i = 0; i < 50 && string.IsNullOrEmpty(stored?.OrchestrationId); i++)
        {
            await Task.Delay(100, cancel);
            stored = await StoredAsync(repo, id, cancel);
        }
        if (stored is null || !FileDownloadStatusExtensions.PendingList.Contains(stored.Status))
            return Json(new { Outcome = "NotPending", Status = stored?.Status.ToString() });

        var master = services.GetRequiredService<MasterService>();
        foreach (var child in await master.GetSubTasksAsync(id))
            await ProcessAsync(master, child, cancel);
        var result = await ProcessAsync(master, id, cancel);
        return Json(new { Outcome = result.resultOutcome.ToString(), result.ErrorMessage });
    }

    private static Task<FileRequestDownload?> StoredAsync(ICoreRepo repo, int id, CancellationToken cancel) =>
        repo.FileRequestDownloads.Items.AsNoTracking().FirstOrDefaultAsync(r => r.FileRequestId == id, cancel);

    /// <summary>One request, run again (up to three times) while the provider asks for a retry.</summary>
    private static async Task<ProcessRequestsResult> ProcessAsync(MasterService master, int requestId, CancellationToken cancel)
    {
        ProcessRequestsResult result;
        // With ++attempt < 3 the loop calls ProcessRequestAsync at most three times: attempt
        // reaches 1 and then 2 after the first two Retry answers, and a third Retry is returned as
        // it is.
        var attempt = 0;
        do
        {
            cancel.ThrowIfCancellationRequested();
            result = await master.ProcessRequestAsync(requestId);
        } while (result.resultOutcome == ProcessRequestResultOutcome.Retry && ++attempt < 3);
        return result;
    }

    private const string NominationHtml =
        "<p>Nomination {{NominationNumber}} ({{PpGroup}}, {{PpTranch}}) of {{OrgName}}, submitted by {{SubmittedByName}} " +
        "on {{RequestDateTime}}: price {{RequestedPrice}}, volume {{RequestedVolume}}.</p>" +
        "<p>Customer: {{Customer}}. Assigned to: {{AssignedTo}} {{AssignedEmail}}. Responded: {{ResponseDateTime}}</p>";

    /// <summary>
    /// E-mails the nomination's state to its submitter, trader and assignee (only the assignee when
    /// the assignee changed).
    /// </summary>
    private static async Task<string?> NotifyNominationAsync(IServiceProvider services, string input, CancellationToken cancel)
    {
        var job = JsonSerializer.Deserialize<NominationNotificationInput>(input)!;
        var repo = services.GetRequiredService<ICoreRepo>();
        var n = await repo.ContractNominations.Items.AsNoTracking()
            .Include(x => x.CreatedByLogin)
            .Include(x => x.TraderLogin)
            .Include(x => x.Assignee).ThenInclude(u => u!.Login)
            .Include(x => x.PurchaseContractPeriod).ThenInclude(p => p!.ProductPeriod)
            .Include(x => x.PurchaseContractPeriod).ThenInclude(p => p!.PurchaseContract).ThenInclude(c => c!.Org)
            .Include(x => x.PurchaseContractPeriod).ThenInclude(p => p!.PurchaseContract).ThenInclude(c => c!.PurchaseGroup).ThenInclude(g => g.Customer)
            .FirstOrDefaultAsync(x => x.ContractNominationId == job.ContractNominationId, cancel)
            ?? throw new ArgumentException($"Nomination {job.ContractNominationId} not found");
        var contract = n.PurchaseContractPeriod!.PurchaseContract!;
        var org = contract.Org;
        var assignee = n.Assignee?.Login;
        var dto = new NominationNotificationDto
        {
            ContractNominationId = n.ContractNominationId,
            NominationNumber = n.NominationNumber ?? string.Empty,
            NominationStatusId = n.NominationStatusId,
            LockedTimeUtc = n.LockedTimeUtc,
            AssigneeId = n.AssigneeId,
            AssignedTo = assignee?.Name ?? string.Empty,
            AssignedEmail = assignee?.Email ?? string.Empty,
            CreatedByEmail = n.CreatedByLogin.Email ?? string.Empty,
            CreatedByName = n.CreatedByLogin.Name ?? string.Empty,
            OrgCode = org.OrgCode,
            OrgName = org.OrgName ?? string.Empty,
            RequestedPrice = n.NominationPrice,
            RequestedVolume = n.NominationVolume,
            RequestDateTime = n.CreatedTimeStampUtc,
            PpTranch = n.PurchaseContractPeriod.ProductPeriod?.PeriodName ?? string.Empty,
            PpGroup = contract.PurchaseGroup?.PurchaseGroupName ?? string.Empty,
            Customer = contract.PurchaseGroup?.Customer!,
            ForcedNomination = n.ForcedNomination,
            IsAssigneeChanged = job.IsAssigneeChanged,
            VolumePercentage = n.VolumePercentage,
            VoluntaryVolume = n.VoluntaryVolume,
            IsVoluntaryPurchaseRequired = n.IsVoluntaryPurchaseRequired,
            PurchaseContractPeriodId = n.PurchaseContractPeriodId,
            PurchaseContractId = contract.PurchaseContractId,
            PurchaseGroupId = contract.PurchaseGroupId,
        };

        var logins = job.IsAssigneeChanged ? [assignee] : new[] { n.CreatedByLogin, n.TraderLogin, assignee };
        var to = logins.Where(l => !string.IsNullOrWhiteSpace(l?.Email)).Select(l => l!.Email!).Distinct()
            .Select(e => new EmailAddress(e)).ToList();
        if (to.Count == 0) return "No one to notify";

        var templates = services.GetRequiredService<ITemplateService>();
        var settings = services.GetRequiredService<ServiceSettings>().Org[org.OrgCode];
        var html = templates.HtmlEmail(org.OrgCode, templates.ApplyTemplate(NominationHtml, (NominationNotificationTemplate)dto));
        var subject = $"Your Progressive Purchase Nomination {n.NominationNumber} is {n.NominationStatusId.GetDescription()}";
        await services.GetRequiredService<IEmailServiceFactory>().Create(org.OrgCode)
            .SendEmail(settings.FromEmail, to, subject, html, bcc: [settings.BccAddress], replyAddress: [settings.ReplyAddress]);
        return Json(new { To = to.Select(e => e.Email) });
    }
}
