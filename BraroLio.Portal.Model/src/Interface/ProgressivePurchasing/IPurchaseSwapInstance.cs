namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// One swap auction.
/// </summary>
public interface IPurchaseSwapInstance : IEntityInstance<PurchaseSwapDataDto, PurchaseSwapUpdateDto>
{
}
