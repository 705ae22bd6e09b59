/*
 * Page wrapper restricted to authorized users that takes its content as a render fragment plus an
 * IsAuthRequired flag, false by default.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI
{
    [Authorize]
    public partial class AlsalioPage : ComponentBase
    {
        [Parameter]
        public bool IsAuthRequired { get; set; } = false;

        [Parameter]
        [Category("Appearance")]
        public RenderFragment AlsalioPageContent { get; set; }
    }
}
