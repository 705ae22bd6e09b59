/*
 * Billing service that adds a pre-check returning an array of billing data for a query.
 */
namespace BraroLio.Portal.Model.Interface;

public interface IBilling : IEntity<IBillingInstance, BillingDataDto, BillingUpdateDto, BillingQueryDto, BillingItemDto>
{
    Task<BillingDataDto[]> PreCheckAsync(BillingQueryDto billingQuery);
}
