/*
 * Builds a full-width flex row whose first child is an AlsalioSidebar and whose second child grows
 * to fill the remaining space. SidebarContent is forwarded into the sidebar and PageContent into
 * the growing column. Either may be null, which leaves its area empty.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

/// <summary>
/// Two-column layout: a collapsible AlsalioSidebar on the left and page content that takes the
/// remaining width.
/// </summary>
[Authorize]
public class AlsalioSidebarView : ComponentBase
{
    [Parameter]
    public RenderFragment SidebarContent { get; set; }
    [Parameter]
    public RenderFragment PageContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        // MaxWidth.False lifts the container's width cap, and zero left padding keeps the sidebar
        // against the container's left edge.
        builder.AddAttribute(1, "MaxWidth", MaxWidth.False);
        builder.AddAttribute(2, "Style", "padding-left:0");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "d-flex");
            b.AddAttribute(6, "style", "position: relative");

            b.OpenComponent<AlsalioSidebar>(7);
            // A new fragment is passed on every render, so AlsalioSidebar always receives a
            // non-null ChildContent. When SidebarContent is null, that fragment simply renders
            // nothing.
            b.AddAttribute(8, "ChildContent", (RenderFragment)(b2 =>
            {
                if (SidebarContent != null)
                {
                    b2.AddContent(9, SidebarContent);
                }
            }));
            b.CloseComponent();

            b.AddMarkupContent(10, "\r\n        ");

            b.OpenElement(11, "div");
            // flex-grow: 1 makes this column absorb whatever width the sidebar leaves, so it
            // widens when the sidebar collapses from 260px to 26px.
            b.AddAttribute(12, "style", "flex-grow: 1; padding-left: 20px");
            if (PageContent != null)
            {
                b.AddContent(13, PageContent);
            }
            b.CloseElement();

            b.CloseElement();
        }));
        builder.CloseComponent();
    }
}
