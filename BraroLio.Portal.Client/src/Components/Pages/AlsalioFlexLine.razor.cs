/*
 * Places its child content in a div that uses flex utility classes to lay items out side by side,
 * grow to fill the available space and keep a gap between them, with 40px of padding below.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Client.Components.Pages;
[Authorize]
public class AlsalioFlexLine : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-grow-1 gap-4");
        builder.AddAttribute(2, "style", "padding-bottom: 40px");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}
