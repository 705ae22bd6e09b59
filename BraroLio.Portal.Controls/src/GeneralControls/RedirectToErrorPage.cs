using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// Anonymous access lets the error page load for users who are not signed in.
/// </summary>
[AllowAnonymous]
[Route("/Error/{ErrorMessage}")]
public class RedirectToErrorPage : ComponentBase
{
    [Parameter] public string ErrorMessage { get; set; }

    [Parameter] public bool IsAlsalioSecurePage { get; set; } = false;

    [Parameter] public string ErrorDescription { get; set; }

    [Parameter] public string OrgCode { get; set; }

    /// <summary>
    /// Only ErrorMessage comes from the route. ErrorDescription is passed only when a caller sets
    /// it as a parameter. IsAlsalioSecurePage and OrgCode are accepted but not forwarded.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenComponent<BraroLio.Portal.Controls.GeneralControls.AlsalioErrorPage>(0);
        builder.AddComponentParameter(1, "ErrorMessage", ErrorMessage);
        builder.AddComponentParameter(2, "ErrorDescription", ErrorDescription);
        // Always embedded, never shown full screen.
        builder.AddComponentParameter(3, "FullScreen", false);
        builder.CloseComponent();
    }
}
