/*
 * Overlay dialog for authorized users that renders caller-supplied child content, with a Height
 * parameter defaulting to 90.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Components.UI
{

    [Authorize]
    public partial class AlsalioOverlayDialog : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public int Height { get; set; } = 90; 
    }
}
