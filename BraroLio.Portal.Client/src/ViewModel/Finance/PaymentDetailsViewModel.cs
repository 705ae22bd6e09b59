/*
 * Turns a payment data record into display values through an explicit cast, formatting the
 * transaction date as text.
 */
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Finance;

public class PaymentDetailsViewModel
{
    public string AccountNumber { get; set; } = string.Empty;
    public string PaymentDate { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public decimal Outstanding { get; set; }
    public string Description { get; set; } = string.Empty;

    public static explicit operator PaymentDetailsViewModel(PaymentDataDto source) => new()
    {
        AccountNumber = source.AccountNumber,
        PaymentDate = source.TransactionDate.ToAlsalioLocalDate(),
        Amount = source.Amount,
        Outstanding = source.OutstandingAmount ?? 0,
        Description = source.Description
    };
}
