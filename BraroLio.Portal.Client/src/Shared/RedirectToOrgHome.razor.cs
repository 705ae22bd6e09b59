using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.ClientSecurityService;

namespace BraroLio.Portal.Client.Shared;

[Authorize]  // NOSONAR
public partial class RedirectToOrgHome : MenuPageComponentBase
{
    [Inject] private ClientSecurityService.ClientSecurityService ClientSecurityService { get; set; } = null!;

    /// <summary>
    /// Only users whose login data lists the current org code are sent home. Anyone else stays on
    /// this page. The base loads the login data first.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (LoginData.Orgs.Any(x => x.OrgCode == AlsalioPortalService.OrgCode))
        {
            AlsalioPortalService.Navigation().GoHome(false);
        }
    }
}
