namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The payments of an org or account.
/// </summary>
public interface IPayment : IEntity<IPaymentInstance, PaymentDataDto, PaymentUpdateDto, PaymentQueryDto, PaymentItemDto>
{
}
