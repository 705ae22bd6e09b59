/*
 * Reads customers and one customer's accounts from the org-scoped customer endpoints. It uses the
 * org code and customer code fixed at construction, and holds no other state between calls.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalCustomerInstanceService(IHttpClientService httpClient, string orgCode, string customerCode)
    : ICustomerInstance
{
    private readonly IHttpClientService _httpClient = httpClient;
    private readonly string _orgCode = orgCode;
    private readonly string _customerCode = customerCode;

    /// <summary>
    /// This public DataAsync returns a query result. The interface's DataAsync returning
    /// CustomerDataDto is implemented explicitly below, so which one runs depends on the static
    /// type of the reference.
    /// </summary>
    public async Task<QueryResult<CustomerItemDto>> DataAsync()
    {
        return await _httpClient.GetAsync<QueryResult<CustomerItemDto>>(
            $"api/org/{_orgCode}/Customer");
    }

    public async Task<QueryResult<CustomerItemDto>> ListAsync()
    {
        return await _httpClient.GetAsync<QueryResult<CustomerItemDto>>(
            $"api/org/{_orgCode}/Customer");
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Only this call puts the customer code in the path. For example, org "org1" and customer
    /// "C42" request "api/org/org1/customer/C42".
    /// </summary>
    public async Task<QueryResult<CustomerAccountDto>> GetAccountByCustomerCodeAsync()
    {
        return await _httpClient.GetAsync<QueryResult<CustomerAccountDto>>(
            $"api/org/{_orgCode}/customer/{_customerCode}");
    }

    public Task<CustomerDataDto> UpdateAsync(CustomerUpdateDto item)
    {
        throw new NotImplementedException();
    }

    Task<CustomerDataDto> IEntityInstance<CustomerDataDto, CustomerUpdateDto>.DataAsync()
    {
        throw new NotImplementedException();
    }
}
