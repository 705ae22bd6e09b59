using BraroLio.Portal.Model.ExternalOrgs;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The <see cref="IExternalAccount"/> represents an  interface for account accounts in an external organisation.
/// External Organisationa are companies using solutions integrated with Alsalio but are not hosted by the Alsalio system.
/// </summary>
public interface IExternalAccount : IExternalOrgEntity
{
    /// <summary>
    /// Gets an account instance by name.
    /// </summary>
    IExternalAccountInstance this[string name]
    {
        get;
    }

    /// <summary>
    /// Lists child accounts for a customer code.
    /// </summary>
    Task<List<ExternalAccountItemDto>> GetChildAccountsForCustomer(string customerCode);

    /// <summary>
    /// Overloads look up an account by numeric id or by account number.
    /// </summary>
    Task<ExternalAccountDataDto> GetAccountAsync(int accountId);
    Task<ExternalAccountDataDto> GetAccountAsync(string accountNumber);

    Task<List<ExternalMeterDataSiteDto>> GetActualStartDateAsync();

    Task<QueryResult<AccountItemDto>> ListAsync(AccountQueryDto queryRequest);

    /// <summary>
    /// With no parent id the parameter is null by default.
    /// </summary>
    Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync(int? parentAccountId=default);

    /// <summary>
    /// Takes the parent as a string, unlike the overload above.
    /// </summary>
    Task<TreeQueryResult<AccountNodeDto>> HierarchyAllAsync(string parentAccountId);

    Task<List<AccountRecordDto>> GetAccountRecordsAsync();
}
