/*
 * Implements the account-document instance contract and holds no client, org or document state.
 */
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// Has only the implicit parameterless constructor, so an instance carries no identity of its own.
/// </summary>
public class PortalAccountDocumentInstanceService : IAccountDocumentInstance
{
    public Task<AccountDocumentDataDto> DataAsync()
    {
        throw new System.NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new System.NotImplementedException();
    }

    public Task<AccountDocumentDataDto> UpdateAsync(AccountDocumentUpdateDto item)
    {
        throw new System.NotImplementedException();
    }
}
