namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The jobs of an org.
/// </summary>
public interface IJob : IEntity<IJobInstance, JobDataDto, JobUpdateDto, JobQueryDto, JobItemDto>
{
}
