/*
 * Resolves an org's external service and reports whether it is configured for data sync.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service;

public interface IOrgServiceFactory
{
    IExternalOrgService GetOrgService(string org);
    bool IsConfiguredForDataSync(string org);
}
