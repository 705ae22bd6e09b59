/*
 * Restricts this component to authorized users and injects a NavigationManager; no other logic is
 * defined here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public partial class RedirectToOrgDisabled : ComponentBase  // NOSONAR
{
    [Inject] private NavigationManager Navigation { get; set; } = null!;
}
