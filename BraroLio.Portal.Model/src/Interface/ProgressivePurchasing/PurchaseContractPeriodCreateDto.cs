/*
 * Empty class with no members, so it carries no data.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractPeriodCreateDto
    {

    }
}
