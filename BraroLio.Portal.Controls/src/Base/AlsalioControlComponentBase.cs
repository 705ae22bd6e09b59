using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// Base for the shared portal controls: the organisation they show, the cascading theme and
    /// navigation. Each control that needs the org service declares its own cascading
    /// OrgServiceProvider (a second declaration here would clash at render time).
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
    }
}
