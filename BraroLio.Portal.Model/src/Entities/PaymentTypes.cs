/*
 * Integer payment categories; Other is 0, so an unset payment type reads as Other.
 */
namespace BraroLio.Portal.Model.Entities;

public enum PaymentTypes : int
{
    Other = 0,
    AccountPayment = 1,
    Refund = 2,
    ExternalSystem = 3,
    Rounding = 4,
    EarlyPaymentDiscount = 5,
    DirectDebitDiscount = 6,
    InvoiceRefund = 7,
    Transfer = 8,
}
