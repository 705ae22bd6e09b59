/*
 * Renders the page body inside a single plain div, with no app bar or menu, and only for users who
 * are signed in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public class BlankLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddContent(1, Body);
        builder.CloseElement();
    }
}
