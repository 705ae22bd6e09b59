/*
 * Inspects and controls one background job instance named in the route; each action gets a portal
 * for the replication resource with the permission its effect needs.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Models.Replications;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Background (async) job instances (Portal.Client.Service's PortalAsyncJob, IService.Core.AsyncJob): api/core/AsyncJob/...
/// </summary>
[ApiController]
[Authorize]
[Route("api/core/AsyncJob/{instanceId}")]
public class AsyncJobController : PortalControllerBase
{
    /// <summary>
    /// Reading needs Read; rerun, suspend, terminate and resume need Execute; purge needs Delete.
    /// </summary>
    private const string Replication = "/core/replication";

    /// <summary>
    /// executionId and seq are optional query values, passed on as given with the instance id.
    /// </summary>
    [HttpGet]
    public Task<JobInstanceDataDto> Get(string instanceId, string? executionId, long? seq) =>
        Portal.Create((Replication, Permission.Read)).Core.AsyncJob.GetJobInstanceDetail(instanceId, executionId!, seq);

    [HttpPost("rerun")]
    public Task<JobInstanceDataDto> Rerun(string instanceId) =>
        Portal.Create((Replication, Permission.Execute)).Core.AsyncJob.RerunJobInstance(instanceId);

    [HttpPost("suspend")]
    public Task Suspend(string instanceId) => Portal.Create((Replication, Permission.Execute)).Core.AsyncJob.SuspendJobInstance(instanceId);

    [HttpPost("terminate")]
    public Task Terminate(string instanceId) => Portal.Create((Replication, Permission.Execute)).Core.AsyncJob.TerminateJobInstance(instanceId);

    [HttpPost("resume")]
    public Task Resume(string instanceId) => Portal.Create((Replication, Permission.Execute)).Core.AsyncJob.ResumeJobInstance(instanceId);

    [HttpPost("purge")]
    public Task Purge(string instanceId) => Portal.Create((Replication, Permission.Delete)).Core.AsyncJob.PurgeJobInstance(instanceId);
}
