/*
 * Shows an indeterminate circular spinner inside a flat, zero-elevation paper whose text alignment
 * comes from Align, so callers choose colour, size and horizontal placement.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioProgressCircular : ComponentBase
    {
        [Parameter]
        public Color ProgressColor { get; set; } = Color.Primary;
        [Parameter]
        public Size ProgressSize { get; set; } = Size.Medium;
        [Parameter]
        public string Align { get; set; } = "center";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudPaper>(0);
            __builder.AddComponentParameter(1, "Elevation", 0);
            // Align is joined into the style string unchanged; the default "center" gives
            // "text-align:center".
            __builder.AddComponentParameter(2, "Style", "text-align:" + Align);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<MudBlazor.MudProgressCircular>(4);
                __builder2.AddComponentParameter(5, "Color", ProgressColor);
                __builder2.AddComponentParameter(6, "Size", ProgressSize);
                // Indeterminate is always true, so the spinner animates continuously and shows no
                // progress value.
                __builder2.AddComponentParameter(7, "Indeterminate", true);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
