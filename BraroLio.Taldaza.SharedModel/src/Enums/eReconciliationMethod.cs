/*
 * Reconciliation methods; 2 is unused, and Unreconciled shares 0 with None, the default.
 */
namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eReconciliationMethod
{
    None = 0,
    Tariff = 1,
    Rate = 3,
    Qty = 4,
    Uom = 5,
    Skipped = 6,
    Total = 10,
    Unreconciled = None,
}
