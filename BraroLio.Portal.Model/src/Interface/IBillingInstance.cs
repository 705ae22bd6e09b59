namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The billing of one account.
/// </summary>
public interface IBillingInstance : IEntityInstance<BillingDataDto, BillingUpdateDto>
{
}
