/*
 * Payment instance exposing related invoices, payments and transactions as entity collections.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IPaymentInstance : IEntityInstance<PaymentDataDto, PaymentUpdateDto>
    {
        IInvoice Invoices { get; }

        IPayment Payments { get;  }

        ITransaction Transactions { get; }
    }
}
