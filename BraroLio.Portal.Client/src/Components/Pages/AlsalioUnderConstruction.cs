/*
 * Shows a fixed placeholder page: a centred image loaded from img/under_construction.png with two
 * lines of bold, secondary-coloured text beneath it. It takes no parameters and keeps no state, so
 * every render produces the same markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioUnderConstruction : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The outer div fixes the height at 950px whatever its content holds, and text-align:
        // center centres the inline image and both text lines.
        builder.AddAttribute(1, "style", "height: 950px; text-align: center;");

        builder.OpenComponent<MudImage>(2);
        builder.AddAttribute(3, "Src", "img/under_construction.png");
        builder.AddAttribute(4, "Elevation", 0);
        builder.AddAttribute(5, "Class", "rounded-lg mr-3");
        // width:auto keeps the image's aspect ratio at the fixed 400px height, and the top margin
        // pushes it 100px below the div's top.
        builder.AddAttribute(6, "Style", "height: 400px;width:auto; margin-top: 100px;");
        builder.CloseComponent();

        builder.AddMarkupContent(7, "\r\n    ");

        builder.OpenComponent<MudText>(8);
        builder.AddAttribute(9, "Style", "font-weight: 900; font-size: 24px");
        builder.AddAttribute(10, "Color", Color.Secondary);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(b =>
        {
            b.AddContent(12, "We are under construction");
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(13, "\r\n    ");

        builder.OpenComponent<MudText>(14);
        builder.AddAttribute(15, "Style", "font-weight: 900; font-size: 18px");
        builder.AddAttribute(16, "Color", Color.Secondary);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(b =>
        {
            b.AddContent(18, "Will coming soon!");
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
