/*
 * Per-user purchase group instance type, which declares no members of its own.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

internal class PurchaseGroupUserInstanceService : IPurchaseGroupUserInstance
{
}
