namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The periods of the progressive purchasing products.
/// </summary>
public interface IPpProductPeriod : IEntity<IPpProductPeriodInstance, PpProductPeriodDataDto, PpProductPeriodCreateDto, PpProductPeriodQueryDto, PpProductPeriodItemDto>
{
}
