namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The progressive purchasing products of the core.
/// </summary>
public interface IPpProduct : IEntity<IPpProductInstance, PpProductDataDto, PpProductUpdateDto, PpProductQueryDto, PpProductItemDto>
{
}
