/*
 * Wraps caller content in a MudBlazor grid item that holds a 400px-high paper panel centred as a
 * flex column, as the shared frame for charts. Width is passed to the item's xs breakpoint as its
 * column span; it defaults to 6, and Graph13Month passes its own default of 4.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.Dashboard;

/// <summary>
/// The chart container
/// </summary>
public class GraphDisplay : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The width of the container
    /// </summary>
    [Parameter]
    public int Width { get; set; } = 6;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", Width);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(3);
            item.AddComponentParameter(4, "Class", "d-flex flex-column align-center justify-center mud-width-full pa-0");
            // The fixed height leaves room around Graph13Month's 350px chart.
            item.AddComponentParameter(5, "Style", "height:400px");
            item.AddAttribute(6, "ChildContent", (RenderFragment)(paper =>
            {
                paper.AddContent(7, ChildContent);
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
