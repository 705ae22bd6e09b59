/*
 * A sample page that requires a signed-in user and sets its organisation code to one fixed literal
 * whenever parameters are set, finishing synchronously.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Admin.Developer;

[Authorize]
public partial class SampleMultiRoleComponent : MenuPageComponentBase 
{
    protected override Task OnParametersSetAsync()
    {
        OrgCode = "ixnevia";
        return Task.CompletedTask;
    }
}
