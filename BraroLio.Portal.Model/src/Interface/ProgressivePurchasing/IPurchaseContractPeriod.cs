namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The periods (tranches) of the purchase contracts of an org.
/// </summary>
public interface IPurchaseContractPeriod : IEntity<IPurchaseContractPeriodInstance, PurchaseContractPeriodDataDto, PurchaseContractPeriodUpdateDto, PurchaseContractPeriodQueryDto, PurchaseContractPeriodItemDto>
{
}
