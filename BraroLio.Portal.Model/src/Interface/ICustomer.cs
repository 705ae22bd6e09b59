namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The customers of an org, picked by customer code.
/// </summary>
public interface ICustomer : IEntity<ICustomerInstance, CustomerDataDto, CustomerUpdateDto, CustomerQueryDto, CustomerItemDto>
{
}
