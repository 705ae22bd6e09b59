namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The progressive purchasing dashboard of an org.
/// </summary>
public interface IPpDashboard : IEntity<IPpDashboardInstance, PpDashboardDataDto, PpDashboardUpdateDto, PpDashboardQueryDto, PpDashboardItemDto>
{
}
