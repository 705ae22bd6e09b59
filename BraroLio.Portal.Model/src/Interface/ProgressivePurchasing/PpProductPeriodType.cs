/*
 * Declares empty create, update and item shapes for product periods.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductPeriodCreateDto {}
    public class PpProductPeriodUpdateDto {}
    public class PpProductPeriodItemDto {}
    
}
