/*
 * Job instance that executes on demand and exposes its job runs.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IJobInstance: IEntityInstance<JobDataDto, JobUpdateDto>
    {
        Task<JobRunDataDto> ExecuteAsync();
        
        IJobRun JobRuns { get;}
    }
}
