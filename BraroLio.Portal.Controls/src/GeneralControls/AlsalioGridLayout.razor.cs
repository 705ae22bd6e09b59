using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// A component that creates a responsive grid layout using MudBlazor's grid system.
/// Wraps content in a transparent paper container for consistent styling.
/// </summary>
public class AlsalioGridLayout : ComponentBase
{
    /// <summary>
    /// Gets or sets the content to be rendered within the grid container.
    /// </summary>
    [Parameter, Category("Behavior")]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the CSS class string to be applied to the root element.
    /// </summary>
    [Parameter, Category("Common")]
    public string? Class { get; set; }

    /// <summary>
    /// Gets or sets the CSS style string to be applied to the root element.
    /// </summary>
    [Parameter, Category("Common")]
    public string? Style { get; set; }

    /// <summary>
    /// The outer paper stays flat and transparent, so only the grid's layout shows.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Elevation", 0);
        builder.AddAttribute(2, "Class", Class);
        // The caller's Style follows the transparent background, so a background in Style
        // overrides it.
        builder.AddAttribute(3, "Style", "background:transparent;" + Style);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(5);
            // The same Style also goes on the inner grid, so it applies to both elements.
            paper.AddAttribute(6, "Style", Style);
            paper.AddAttribute(7, "ChildContent", (RenderFragment)(grid => grid.AddContent(8, ChildContent)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
