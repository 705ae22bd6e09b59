/*
 * Maps CIS bank transaction types onto the portal's own bank transaction types, as an extension
 * method on the CIS enum.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Enums;

public static class EnumConversions
{
    public static BankTransactionTypes ConvertToBankTransactionType(this CisBankTransactionTypes bankTransactionType)
    {
        // Most CIS types map to the portal type of the same name. PaymentRefund and
        // PaymentAllocation both fold into Payment, so that difference is lost after conversion.
        // Unknown, and any value not listed, including an undefined cast integer, becomes Unknown.
        return bankTransactionType switch
        {
            CisBankTransactionTypes.Invoice => BankTransactionTypes.Invoice,
            CisBankTransactionTypes.VoidInvoice => BankTransactionTypes.VoidInvoice,
            CisBankTransactionTypes.Payment => BankTransactionTypes.Payment,
            CisBankTransactionTypes.VoidPayment => BankTransactionTypes.VoidPayment,
            CisBankTransactionTypes.ResetPayment => BankTransactionTypes.ResetPayment,
            CisBankTransactionTypes.ResetInvoice => BankTransactionTypes.ResetInvoice,
            CisBankTransactionTypes.PaymentTransfer => BankTransactionTypes.PaymentTransfer,
            CisBankTransactionTypes.PaymentRefund => BankTransactionTypes.Payment,
            CisBankTransactionTypes.PaymentAllocation => BankTransactionTypes.Payment,
            CisBankTransactionTypes.Unknown => BankTransactionTypes.Unknown,
            _ => BankTransactionTypes.Unknown
        };
    }
}
