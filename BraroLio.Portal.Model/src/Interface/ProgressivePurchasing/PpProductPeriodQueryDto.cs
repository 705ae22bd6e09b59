/*
 * Carries product period queries using only the inherited QueryRequest fields.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductPeriodQueryDto : QueryRequest
    {
    }
}
