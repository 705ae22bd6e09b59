using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// A component that represents an individual item within a MudBlazor grid layout.
/// Provides configuration options for responsive sizing across different breakpoints.
/// </summary>
public class AlsalioGridItem : ComponentBase
{
    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for extra small screens (&lt;600px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int xs { get; set; }  // default for lowest (Extra small) breakpoint

    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for small screens (≥600px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int sm { get; set; }

    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for medium screens (≥960px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int md { get; set; }

    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for large screens (≥1280px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int lg { get; set; }

    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for extra large screens (≥1920px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int xl { get; set; }

    /// <summary>
    /// Gets or sets the number of grid columns (out of 12) for extra xtra large screens (≥2560px).
    /// </summary>
    [Parameter, Category("Behavior")]
    public int xxl { get; set; }

    /// <summary>
    /// Gets or sets the content to be rendered within the grid item.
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
    /// Every breakpoint value is passed through, including 0 when the caller leaves it unset.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        // Values count columns out of 12 at each breakpoint.
        builder.AddAttribute(1, "xs", xs);
        builder.AddAttribute(2, "sm", sm);
        builder.AddAttribute(3, "md", md);
        builder.AddAttribute(4, "lg", lg);
        builder.AddAttribute(5, "xl", xl);
        builder.AddAttribute(6, "xxl", xxl);
        builder.AddAttribute(7, "Class", Class);
        builder.AddAttribute(8, "Style", Style);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(item => item.AddContent(10, ChildContent)));
        builder.CloseComponent();
    }
}
