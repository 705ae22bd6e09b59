/*
 * Four finance record kinds. The later names are aliases, so ACCPAY and ACCOUNTS_RECEIVABLE both
 * equal Invoice (0).
 */
namespace BraroLio.Portal.Model.Enums;

public enum AccountFinanceType : int
{
    Invoice = 0,
    Statement = 1,
    Payment = 2,
    Journal = 3,

    Account = Statement,
    ACCOUNTS_RECEIVABLE = Invoice,
    ACCPAY = Invoice,
    Credit = Payment,
    JOURNAL = Journal,
}
