namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The dashboards of an org.
/// </summary>
public interface IDashboard : IEntity<IDashboardInstance, DashboardDataDto, DashboardUpdateDto, DashboardQueryDto, DashboardItemDto>
{
}
