/*
 * Renders a full-width paper panel holding a bold h6 heading from Text, a full-width divider, then
 * any child markup the caller nests inside. BuildRenderTree builds all of this in one pass,
 * nesting heading, divider and child content inside the paper's ChildContent fragment.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioPanel : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }
        [Parameter]
        [EditorRequired]
        public string Text { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Each sequence number stays fixed to its place in the code so the renderer can match
            // frames between renders, however often a branch runs.
            __builder.OpenComponent<MudBlazor.MudPaper>(0);
            __builder.AddComponentParameter(1, "Class", "mud-width-full pa-2  mb-6");
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<MudBlazor.MudText>(3);
                __builder2.AddComponentParameter(4, "Typo", MudBlazor.Typo.h6);
                __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder) =>
                {
                    __builder.OpenElement(6, "b");
                    // Text is added as content rather than markup, so it is HTML-encoded. The
                    // empty default gives an empty bold heading.
                    __builder.AddContent(7, Text);
                    __builder.CloseElement();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(8, "\r\n    ");
                __builder2.OpenComponent<MudBlazor.MudDivider>(9);
                __builder2.AddComponentParameter(10, "Class", "pb-3");
                __builder2.AddComponentParameter(11, "DividerType", MudBlazor.DividerType.FullWidth);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\r\n    ");
                // A null ChildContent adds nothing, leaving only the heading and divider.
                __builder2.AddContent(13, ChildContent);
            }));
            __builder.CloseComponent();
        }
    }
}
