/*
 * Empty class filling the create-DTO slot of the purchase-group user service.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PurchaseGroupUserCreateDto
    {
    }
}
