using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One product.
/// </summary>
public interface IProductInstance : IEntityInstance<ProductDataDto, ProductUpdateDto>
{
}
