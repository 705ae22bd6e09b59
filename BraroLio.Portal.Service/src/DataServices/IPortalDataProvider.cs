/*
 * Looks up AccountInfo records by org, customer, account and site strings.
 */
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Service.DataServices;

public interface IPortalDataProvider
{
    IEnumerable<AccountInfo> GetAccountInfo(string org, string customer, string account, string site);
}
