using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// A conditional rendering component that displays content based on a boolean condition.
/// </summary>
public class AlsalioIf : ComponentBase
{
    /// <summary>
    /// Gets or sets the condition to evaluate. 
    /// When true, renders ChildContent; when false, renders ElseContent if provided.
    /// </summary>
    [Parameter]
    public required bool Condition { get; set; }

    /// <summary>
    /// Gets or sets the content to render when Condition is true.
    /// </summary>
    [Parameter]
    public required RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the optional content to render when Condition is false.
    /// If not provided, nothing is rendered when Condition is false.
    /// </summary>
    [Parameter]
    public RenderFragment? ElseContent { get; set; }

    /// <summary>
    /// Only one branch ever renders; with a false Condition and no ElseContent, nothing is output.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Condition)
        {
            // Sequence numbers differ per branch, so a switch between branches replaces the
            // content.
            builder.AddContent(0, ChildContent);
            return;
        }

        if (ElseContent is not null)
        {
            builder.AddContent(1, ElseContent);
        }
    }
}
