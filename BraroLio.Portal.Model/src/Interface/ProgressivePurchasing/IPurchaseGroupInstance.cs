namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// One purchase group.
/// </summary>
public interface IPurchaseGroupInstance : IEntityInstance<PurchaseGroupDataDto, PurchaseGroupUpdateDto>
{
}
