/*
 * Organisation-scoped customer collection built on the shared entity client base. Its string
 * indexer returns a handle for one customer code, reusing this service's HTTP client and org code.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalCustomerService : ClientEntityService<CustomerDataDto, CustomerUpdateDto, CustomerUpdateDtoValidator, CustomerUpdateDto, CustomerUpdateDtoValidator, CustomerQueryDto, CustomerQueryRequestValidator, CustomerItemDto>, ICustomer
{
    public PortalCustomerService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {
    }


    /// <summary>
    /// No request is made here. Each access creates a new, uncached handle.
    /// </summary>
    public ICustomerInstance this[string id] => new PortalCustomerInstanceService(_httpClient, _orgCode, id);
    public ICustomerInstance this[int id] => throw new NotImplementedException();

#region Overrides of ClientEntityService

    public override string EntityName => "customer";

    #endregion
}
