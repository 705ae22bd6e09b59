/*
 * Bank transaction kinds with fixed integers 0 to 9; Unknown (0) is what an unset value reads as.
 */
namespace BraroLio.Portal.Model.Enums;

public enum CisBankTransactionTypes : int
{
    Unknown = 0,
    Invoice = 1,
    VoidInvoice = 2,
    Payment = 3,
    VoidPayment = 4,
    ResetPayment = 5,
    ResetInvoice = 6,
    PaymentTransfer = 7,
    PaymentRefund = 8,
    PaymentAllocation = 9,
}
