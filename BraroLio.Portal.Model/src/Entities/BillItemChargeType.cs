/*
 * Bill item charge categories, with fixed values from Other (0) to Fixed (4).
 */
namespace BraroLio.Portal.Model.Entities;

public enum BillItemChargeType
{
    Other = 0,
    Energy = 1,
    Demand = 2,
    Daily = 3,
    Fixed = 4
}
