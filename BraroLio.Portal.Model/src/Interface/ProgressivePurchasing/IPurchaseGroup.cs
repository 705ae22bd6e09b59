namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The purchase groups of an org.
/// </summary>
public interface IPurchaseGroup : IEntity<IPurchaseGroupInstance, PurchaseGroupDataDto, PurchaseGroupCreateDto, PurchaseGroupQueryDto, PurchaseGroupItemDto>
{
}
