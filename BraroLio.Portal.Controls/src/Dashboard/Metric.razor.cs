/*
 * Frames a single value in a MudBlazor grid item holding a paper panel that centres its child
 * content as a flex column, with no fixed height, unlike GraphDisplay. Width sets the item's xs
 * column span, and Class and Style are forwarded to the item.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;

namespace BraroLio.Portal.Controls.Dashboard;

/// <summary>
/// A frame to display a metric
/// </summary>
public class Metric : ComponentBase
{
    [Parameter]
    public int Width { get; set; }

    [Parameter]
    [Category("Common")]
    public string? Class { get; set; }

    [Parameter]
    [Category("Common")]
    public string? Style { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", Width);
        // Caller Class and Style apply only to the outer grid item, while the inner paper always
        // keeps the centring classes below.
        builder.AddComponentParameter(2, "Class", Class);
        builder.AddComponentParameter(3, "Style", Style);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(5);
            item.AddComponentParameter(6, "Class", "d-flex flex-column align-center justify-center mud-width-full");
            item.AddAttribute(7, "ChildContent", (RenderFragment)(paper =>
            {
                paper.AddContent(8, ChildContent);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
