/*
 * Shows ChildContent only when the cascaded OrgService grants the given permission on the given
 * resource, and NotPermitted otherwise. The check is repeated each time parameters are set,
 * passing true as the third argument to AllowedAccess.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Components.Pages;
[Authorize]
public class AlsalioSecureComponent : ComponentBase
{
    /// <summary>
    /// Starts false, so NotPermitted is what renders until the first AllowedAccess call completes.
    /// </summary>
    private bool IsValidated = false;
    [CascadingParameter] public required OrgService OrgService { get; set; }
    [Parameter] public required RenderFragment ChildContent { get; set; }
    [Parameter] public string Resource { get; set; } = string.Empty;
    [Parameter] public Permission Permission { get; set; }
    [Parameter] public RenderFragment? NotPermitted { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        IsValidated = await OrgService.AllowedAccess(Resource, Permission, true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (IsValidated)
        {
            __builder.AddContent(0, ChildContent);
        }
        else
        {
            __builder.AddContent(1, NotPermitted);
        }
    }
}
