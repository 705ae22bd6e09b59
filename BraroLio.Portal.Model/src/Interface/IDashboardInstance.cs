/*
 * Handle for one dashboard, with access to its metric service through Metrics.
 */
namespace BraroLio.Portal.Model.Interface;
public interface IDashboardInstance : IEntityInstance<DashboardDataDto, DashboardUpdateDto>
{
    IMetric Metrics { get; }
}
