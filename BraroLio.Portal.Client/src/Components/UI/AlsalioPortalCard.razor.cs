/*
 * Card component restricted to authorized users, taking a list of strings and a boolean parameter
 * that defaults to false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Components.UI
{
    [Authorize]
    public partial class AlsalioPortalCard : ComponentBase
    {
        [Parameter]
        public List<string> TextListXX { get; set; }

        [Parameter]
        public bool boolTest { get; set; } = false;
    }
}
