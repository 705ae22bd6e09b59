/*
 * Looks up one payment by name within the current context's organisation and returns it as a
 * PaymentDataDto. The constructor only builds the filtered query, and DataAsync runs it, applies
 * the account view check and maps the entity's fields.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service;

public class PaymentServiceInstance : AccountCustomerBaseService, IPaymentInstance
{
    public readonly InternalContext InternalContext;
    /// <summary>
    /// Deferred query built by the constructor; it stays null when no payment name is given, so
    /// DataAsync then throws not found.
    /// </summary>
    private readonly IQueryable<Payment>? payment;

    public PaymentServiceInstance
    (string paymentName,
        InternalContext internalContext) :
        base(internalContext)
    {
        InternalContext = internalContext;
        if (!string.IsNullOrEmpty(paymentName))
        {
            // Account and Org are eagerly included because DataAsync reads the account number and
            // org code from them; matches are limited to the context's organisation and exclude
            // removed payments.
            payment = _internalContext.CoreRepo.Payments.Items
                .Include(x => x.Account)
                .Include(i => i.Org)
                .Where(x => x.PaymentName == paymentName &&
                            x.OrgId == internalContext.EntityOrg.OrgId &&
                            x.PaymentStatus != FinancialStatuses.Removed);
        }
    }

    public IInvoice Invoices => throw new NotImplementedException();
    public IPayment Payments => throw new NotImplementedException();
    public ITransaction Transactions => throw new NotImplementedException();

    public async Task<PaymentDataDto> DataAsync()
    {
        if (payment is not null)
        {
            // Runs the query; with no ordering, which row comes back when several share the name
            // is not fixed.
            Payment? _payment = await payment.FirstOrDefaultAsync();
            if (_payment is not null)
            {
                // The view check is skipped only when the user is both admin and owner.
                if (!InternalContext.UserItemDto.IsAdmin ||
                    !InternalContext.UserItemDto.IsOwner)
                    IsUserAbleToViewAccount(_payment.Account, _payment.Account.AccountNumber);

                return new PaymentDataDto
                {
                    TransactionDate = _payment.TransactionDateUtc,
                    Description = _payment.PaymentDescription,
                    Amount = _payment.Amount,
                    OutstandingAmount = _payment.UnAllocatedPaymentAmount,
                    AccountNumber = _payment.Account.AccountNumber,
                    OrgCode = _payment.Org.OrgCode,
                    PaymentRef = _payment.PaymentRef,
                    PaymentName = _payment.PaymentName,
                };
            }
        }

        // Reached both when no name was given and when no payment matched.
        throw new AlsalioArgumentException("Payment Not Found");
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public Task<PaymentDataDto> UpdateAsync(PaymentUpdateDto item)
    {
        throw new NotImplementedException();

    }
}
