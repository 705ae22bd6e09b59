/*
 * Empty class that adds nothing to what it inherits from QueryRequest.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractPeriodQueryDto : QueryRequest
    {

    }
}
