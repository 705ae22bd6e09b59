namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The swap auctions of an org.
/// </summary>
public interface IPurchaseSwap : IEntity<IPurchaseSwapInstance, PurchaseSwapDataDto, PurchaseSwapCreateDto, PurchaseSwapQueryDto, PurchaseSwapItemDto>
{
}
