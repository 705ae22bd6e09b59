/*
 * Payment entry for an invoice, with amount, balance and transaction date.
 */
namespace BraroLio.Portal.Client.ViewModel.Account;

public class PaymentViewModel
{
    public string InvoiceNumber { get; set; }
    public string Note { get; set; }
    public decimal? Amount { get; set; }
    public decimal? Balance { get; set; }
    /// <summary>
    /// Defaults to the local time at construction.
    /// </summary>
    public DateTime? TransactionDate { get; set; } = DateTime.Now;
}
