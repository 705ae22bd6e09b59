/*
 * Handle for one customer, adding a query for the accounts that match its customer code.
 */
namespace BraroLio.Portal.Model.Interface;

public interface ICustomerInstance : IEntityInstance<CustomerDataDto, CustomerUpdateDto>
{
    Task<QueryResult<CustomerAccountDto>> GetAccountByCustomerCodeAsync();
}
