namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// One dashboard entry.
/// </summary>
public interface IPpDashboardInstance : IEntityInstance<PpDashboardDataDto, PpDashboardUpdateDto>
{
}
