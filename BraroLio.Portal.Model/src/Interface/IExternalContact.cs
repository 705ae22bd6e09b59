using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Contact lookups cap results by maxNum: 1 by id, 100000 by account number.
/// </summary>
public interface IExternalContact
{
    /// <summary>
    /// Retrieves a contact by its ID from the external Customer system.
    /// </summary>
    /// <param name="contactId"></param>
    /// <returns><see cref="ExternalContactDto"/></returns>
    Task<ExternalContactDto> GetContact(int contactId, int maxNum = 1);
    /// <summary>
    /// Retrieves a list of contacts associated with a specific account from the external Customer system.
    /// </summary>
    /// <param name="accountNumber"></param>
    /// <returns>A list of <see cref="ExternalContactDto"/></returns>
    Task<List<ExternalContactDto>> GetContactsByAccountNumber(string accountNumber, int maxNum=100000);
}
