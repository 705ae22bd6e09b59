/*
 * Adds no members, so it carries only what QueryRequest defines.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseGroupUserQueryDto : QueryRequest
{
}
