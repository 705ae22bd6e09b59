/*
 * Bank transaction kinds; Unknown is 0, so unset values read Unknown.
 */
namespace BraroLio.Portal.Model.Entities;

public enum BankTransactionTypes : int
{
    Unknown,
    Invoice,
    VoidInvoice,
    Payment,
    VoidPayment,
    ResetPayment,
    ResetInvoice,
    PaymentTransfer
}
