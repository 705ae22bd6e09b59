/*
 * Renders a dialog heading as a flex div with the title on one side and action buttons on the
 * other, spaced apart. BuildButtons adds a small filled primary MudButton for each Buttons entry,
 * with the entry's Title as its text; a click invokes the entry's own OnClick.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;
using static Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;

namespace BraroLio.Portal.Client.Components.UI.Profile;

[Authorize]
public class DialogHeader : ComponentBase
{
    [Parameter] public string Title { get; set; }
    /// <summary>
    /// Each entry becomes one button, in list order; a null list renders no buttons.
    /// </summary>
    [Parameter] public List<(string Title, EventCallback OnClick)> Buttons { get; set; } = new List<(string Title, EventCallback OnClick)>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Space-between pushes the title item and the button item to opposite ends of the row.
        builder.AddAttribute(1, "style", "display:flex; justify-content:space-between");
        builder.OpenComponent<MudItem>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudText>(4);
            itemBuilder.AddComponentParameter(5, "Typo", Typo.h3);
            itemBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(7, Title)));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n    ");
        builder.OpenComponent<MudItem>(9);
        builder.AddComponentParameter(10, "Style", "justify-content:end");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildButtons);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildButtons(RenderTreeBuilder builder)
    {
        if (Buttons == null)
        {
            return;
        }
        foreach (var button in Buttons)
        {
            // Every loop pass reuses the same sequence numbers; the renderer allows this for
            // repeated frames, and without keys it matches buttons by position between renders.
            builder.OpenComponent<MudButton>(12);
            // Wraps the entry's parameterless EventCallback as an EventCallback<MouseEventArgs> so
            // it fits MudButton's OnClick; the mouse arguments do not reach the entry's handler.
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, button.OnClick));
            builder.AddComponentParameter(14, "Variant", Variant.Filled);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "Size", Size.Small);
            builder.AddComponentParameter(17, "Style", "margin: 5px");
            builder.AddComponentParameter(18, "Class", "px-3");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(20, button.Title)));
            builder.CloseComponent();
        }
    }
}
