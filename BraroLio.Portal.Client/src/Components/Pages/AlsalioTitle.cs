/*
 * Renders a page heading in extra-bold h3 with an optional fragment on the right. Both sit in a
 * flex row with space-between, so they land at opposite ends. When Title is null or empty nothing
 * renders, TitleRightContent included.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioTitle : ComponentBase
{
    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public RenderFragment TitleRightContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; justify-content: space-between; padding: 16px 0;");

            builder.OpenComponent<AlsalioText>(2);
            builder.AddAttribute(3, "Typo", Typo.h3);
            builder.AddAttribute(4, "FontWeight", TextFontWeight.ExtraBold);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(6, Title);
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(7, "\r\n        ");
            // No null check is made here; a null TitleRightContent just leaves the right side of
            // the row empty.
            builder.AddContent(8, TitleRightContent);

            builder.CloseElement();
        }
    }
}
