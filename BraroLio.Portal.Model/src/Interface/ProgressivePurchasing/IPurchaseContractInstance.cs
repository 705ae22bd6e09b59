namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// One purchase contract.
/// </summary>
public interface IPurchaseContractInstance : IEntityInstance<PurchaseContractDataDto, PurchaseContractUpdateDto>
{
}
