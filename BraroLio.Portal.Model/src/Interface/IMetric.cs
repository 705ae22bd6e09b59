namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The metrics of an org or dashboard.
/// </summary>
public interface IMetric : IEntity<IEntityInstance<MetricDataDto, MetricUpdateDto>, MetricDataDto, MetricUpdateDto, MetricQueryDto, MetricItemDto>
{
}
