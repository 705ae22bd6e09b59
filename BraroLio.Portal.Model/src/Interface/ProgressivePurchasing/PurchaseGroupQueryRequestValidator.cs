/*
 * Applies the QueryRequestValidator rules to PurchaseGroupQueryDto without adding any.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
public class PurchaseGroupQueryRequestValidator : QueryRequestValidator<PurchaseGroupQueryDto>
{
    public PurchaseGroupQueryRequestValidator()
    {
    }
}
