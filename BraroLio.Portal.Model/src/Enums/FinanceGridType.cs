/*
 * Finance grid views implicitly numbered 0 to 3, with Transaction as the default.
 */
namespace BraroLio.Portal.Model.Enums;

public enum FinanceGridType : int
{
    Transaction,
    Invoice,
    Statement,
    Payment,
}
