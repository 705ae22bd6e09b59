using BraroLio.Portal.Model.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// represents an external Organisation
/// </summary>
public interface IExternalCustomer
{
    /// <summary>
    /// Retrieves all customers from the external Customer system.
    /// </summary>
    /// <returns><list type="ExternalCustomerItemDto"></list></returns>
    Task<List<ExternalCustomerItemDto>> ListAsync();
}
