/*
 * Parameters for a container that wraps child content under a title, with Class and Title
 * defaulting to empty strings and MaxWidth defaulting to Large.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioContainer
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public MaxWidth MaxWidth { get; set; } = MaxWidth.Large;
    }
}
