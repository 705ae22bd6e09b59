/*
 * Renders nothing and, on initialization, sends the user client-side to the invitation-accept
 * route of the current organization, carrying Token in the path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Controls.Extensions;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public class RedirectToInvitationAccept : AppPageComponentBase
{
    [Parameter]
    public string Token { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }

    protected override void OnInitialized()
    {
        // A null AppNotifier leaves the org segment empty; the arguments mean no forced reload and
        // a new history entry.
        NavManager?.NavigateTo($"/Org/{AppNotifier?.CurrentOrgCode}/Invitation/accept/{Token}",false,false);
    }
}
