/*
 * Dashboard node type that declares no members.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpDashboardNodeDto
    {   
    }
}
