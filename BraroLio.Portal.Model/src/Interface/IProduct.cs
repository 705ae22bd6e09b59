using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The products of an org, account, rate card, time of use, calendar or break set.
/// </summary>
public interface IProduct : IEntity<IProductInstance, ProductDataDto, ProductUpdateDto, ProductQueryDto, ProductItemDto>
{
}
