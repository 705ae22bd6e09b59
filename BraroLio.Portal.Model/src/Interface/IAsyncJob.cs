/*
 * Controls background job instances by string id: fetch detail, rerun, suspend, resume, terminate
 * and purge. A detail lookup can narrow to an execution id and sequence number; both default to
 * unset.
 */
using BraroLio.Portal.Model.Models.Replications;

namespace BraroLio.Portal.Model.Interface;
public interface IAsyncJob
{
    Task<JobInstanceDataDto> GetJobInstanceDetail(string instanceId, string executionId = default, long? seq = default);
    Task<JobInstanceDataDto> RerunJobInstance(string instanceId);
    Task SuspendJobInstance(string instanceId);
    Task TerminateJobInstance(string instanceId);
    Task ResumeJobInstance(string instanceId);
    Task PurgeJobInstance(string instanceId);
}
