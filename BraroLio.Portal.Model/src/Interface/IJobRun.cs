namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The runs of the jobs of an org, or of one job.
/// </summary>
public interface IJobRun : IEntity<IEntityInstance<JobRunDataDto, JobRunUpdateDto>, JobRunDataDto, JobRunUpdateDto, JobRunQueryDto, JobRunItemDto>
{
}
