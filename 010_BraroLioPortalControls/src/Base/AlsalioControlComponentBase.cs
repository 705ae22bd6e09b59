using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// Base for the shared portal controls: the organisation they show, the cascading theme and
    /// org service, and navigation.
    /// </summary>
    public class AlsalioControlComponentBase : ComponentBase
    {
        [Inject]
        protected NavigationManager NavManager { get; set; } = default!;

        /// <summary>
        /// Organisation code the control works for.
        /// </summary>
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// Cascading MudBlazor theme; null when no theme cascades.
        /// </summary>
        [CascadingParameter]
        public MudTheme? Theme { get; set; }

        /// <summary>
        /// Cascading org service provider.
        /// </summary>
        [CascadingParameter]
        public Task<OrgService>? OrgServiceProvider { get; set; }
    }
}
