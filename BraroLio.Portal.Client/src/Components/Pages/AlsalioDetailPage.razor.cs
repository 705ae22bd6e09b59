/*
 * Wraps the caller's child content in a MudPaper with no elevation, a transparent background and
 * full height, so the content fills its container without a visible card surface.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;
[Authorize]
public class AlsalioDetailPage : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string PageType { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, nameof(MudPaper.Class), string.Empty);
        builder.AddComponentParameter(2, nameof(MudPaper.Elevation), 0);
        builder.AddComponentParameter(3, nameof(MudPaper.Style), "height: 100%; background-color: transparent");
        // A null ChildContent leaves the paper empty instead of adding a null fragment.
        builder.AddAttribute(4, nameof(MudPaper.ChildContent), (RenderFragment)(content =>
        {
            if (ChildContent != null)
            {
                content.AddContent(5, ChildContent);
            }
        }));
        builder.CloseComponent();
    }
}
