using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Components.Pages;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs
{
    /// <summary>
    /// Page for under construction accounts.
    /// </summary>
    [Authorize]
    public class AccountUnderConstruction : ComponentBase
    {
        /// <summary>
        /// Renders only AlsalioUnderConstruction; it takes no parameters and has no state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioUnderConstruction>(0);
            builder.CloseComponent();
        }
    }
}
