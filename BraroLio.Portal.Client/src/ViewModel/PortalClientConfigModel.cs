/*
 * Holds the tenant and org defaults together with the arrays of available tenants and orgs.
 */
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.Tenant;

namespace BraroLio.Portal.Client.ViewModel;

public class PortalClientConfigModel
{
    public string DefaultTenant { get; set; }
    public string DefaultOrg { get; set; }
    public PortalTenantViewModel[] Tenants { get; set; }
    public OrgViewModel[] Orgs { get; set; }
}
