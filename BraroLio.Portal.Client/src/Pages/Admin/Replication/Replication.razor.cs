/*
 * Backs an admin-only page that waits for the cascaded org service and, if it resolves, loads the
 * remote table names from the portal API into a shared list, then re-renders.
 */
#pragma warning disable CS8618

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Pages.Admin.Replication;

[Route("/Orgs/Replication")]
[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
public partial class Replication : AlsalioControlComponentBase
{
    [Inject] private AlsalioPortalService PortalService { get; set; }
    
    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }
    private OrgService _orgService;
    [Parameter] public string? TabName { get; set; }

    private string _title => "Replication Admin";
    private static List<string> _orgList { get; set; } = new();
    /// <summary>
    /// Static, so every instance of the page shares one list.
    /// </summary>
    public static List<string> _remoteTableList { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // With no cascaded provider the load is skipped and the list keeps what an earlier
        // instance left.
        if (OrgServiceProvider is null) return;
        _orgService = await OrgServiceProvider;


        if (_orgService != null)
        {
            // Clearing first keeps repeated initializations from stacking duplicate names.
            _remoteTableList.Clear();
            _remoteTableList.AddRange(await PortalService.Api.Core.ReplicationActivityNode.GetRemoteTableNames());

            // Re-renders so the markup shows the newly loaded names.
            StateHasChanged();
        }
    }
}
