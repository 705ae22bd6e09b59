/*
 * Transaction file kinds numbered 0 to 6 in declaration order; InvoiceFile is 0 and so the
 * default.
 */
namespace BraroLio.Taldaza.SharedModel.Enums
{
    public enum eTaldazaTransactionType
    {
        InvoiceFile = 0,
        DisputeNotificationFile = 1,
        DisputeStatusChangeAdviceFile = 2,
        RemittanceFile = 3,
        OutstandingInvoiceAdviceFile = 4,
        CreditBalanceInvoiceFile = 5,
        ExcludedServiceTaxInvoiceRequest = 6,
    }
}
