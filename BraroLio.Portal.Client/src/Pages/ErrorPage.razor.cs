using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages;

/// <summary>
/// The page NavigateErrorPage sends to: shows the message from the address on the full-page
/// error view. Open to signed-out users, since invitation and sign-up errors land here too.
/// </summary>
[AllowAnonymous]
[Route("/Error/{ErrorMessage}")]
public class ErrorPage : ComponentBase
{
    [Parameter] public string ErrorMessage { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AlsalioErrorPage>(0);
        __builder.AddAttribute(1, "ErrorMessage", ErrorMessage);
        __builder.AddAttribute(2, "FullScreen", true);
        __builder.CloseComponent();
    }
}
