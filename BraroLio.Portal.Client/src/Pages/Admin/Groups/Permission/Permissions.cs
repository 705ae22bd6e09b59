/*
 * Renders a fixed row of six small MudBlazor chips labelled Read, Write, Create, Delete, Execute
 * and Owner, each with its own color. The component has no parameters, injected services or state,
 * so every render produces the same output. Only an authenticated user can reach it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.Permission
{
    /// <summary>
    /// Requires an authenticated user but names no role.
    /// </summary>
    [Authorize]
    public class Permissions : ComponentBase
    {
        /// <summary>
        /// Builds the chips in order. Each chip takes a color, a small size and a child content
        /// fragment holding its label text.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The chip's generic type is string, but no value is set, so only the displayed label
            // distinguishes the chips.
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(0);
            __builder.AddComponentParameter(1, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
            __builder.AddComponentParameter(2, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(4, "Read");
            }
    ));
            __builder.CloseComponent();
            // Writes a line break between chips, which renders as whitespace separating them.
            __builder.AddMarkupContent(5, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(6);
            __builder.AddComponentParameter(7, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Secondary));
            __builder.AddComponentParameter(8, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(10, "Write");
            }
    ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(11, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(12);
            __builder.AddComponentParameter(13, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Info));
            __builder.AddComponentParameter(14, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(15, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(16, "Create");
            }
    ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(17, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(18);
            // Delete uses the Error color; Owner below uses the same color, so those two chips
            // look alike apart from their labels.
            __builder.AddComponentParameter(19, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
            __builder.AddComponentParameter(20, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(21, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(22, "Delete");
            }
    ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(23, "\r\n");
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(24);
            __builder.AddComponentParameter(25, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Warning));
            __builder.AddComponentParameter(26, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(27, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(28, "Execute");
            }
    ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(29, "\r\n");
            // The Owner chip is last and shares the Error color with Delete.
            __builder.OpenComponent<global::MudBlazor.MudChip<string>>(30);
            __builder.AddComponentParameter(31, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Error));
            __builder.AddComponentParameter(32, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.AddAttribute(33, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(34, "Owner");
            }
    ));
            // No separator follows the last chip.
            __builder.CloseComponent();
        }
    }
}
