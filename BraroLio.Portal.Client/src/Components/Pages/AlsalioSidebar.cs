/*
 * Renders a collapsible side panel: a MudPaper holding a toggle button, the caller's ChildContent,
 * and a style block for the container and panel classes. ToggleSidebar flips _isSidebarOpen and
 * recomputes the _width and _left strings. The click's EventCallback then re-renders the
 * component, so BuildRenderTree writes the new strings into inline styles. Open, the panel is
 * 260px wide; closed, it shrinks to 26px and the content is shifted 260px to the left.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioSidebar : ComponentBase
{
    private bool _isSidebarOpen = true;

    /// <summary>
    /// _width and _left only ever take these four values. The closed left offset (-260px) equals
    /// the open width, so closing shifts the content left by exactly one open panel width.
    /// </summary>
    private static string _widthOpen = "260px";
    private static string _widthClose = "26px";
    private static string _leftOpen = "0";
    private static string _leftClose = "-260px";

    private string _width = _widthOpen;
    private string _left = _leftOpen;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Class", "sidebar-container");
        builder.AddAttribute(2, "Elevation", 25);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "sidebar");
            // The .sidebar rule in the style block below animates width changes over 0.3s, so a
            // toggle slides rather than jumps.
            b.AddAttribute(6, "style", "width: " + _width + ";");

            b.OpenComponent<MudIconButton>(7);
            b.AddAttribute(8, "Icon", "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.27,8.2,10,13,10,13v6c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-6c0,0,3.72-4.8,5.74-7.39 C20.25,4.95,19.78,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>");
            b.AddAttribute(9, "Color", Color.Primary);
            // The callback is created with this component as receiver, so after ToggleSidebar runs
            // the component re-renders and picks up the new strings without an explicit
            // StateHasChanged call.
            b.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSidebar));
            b.AddAttribute(11, "Size", Size.Small);
            b.AddAttribute(12, "aria-label", "filter");
            b.CloseComponent();

            b.AddMarkupContent(13, "\r\n        ");

            b.OpenElement(14, "div");
            // The horizontal padding reuses the closed width (26px) on both sides, and the
            // relative left offset moves the content out of place when the panel is closed.
            b.AddAttribute(15, "style", "padding: 0 " + _widthClose + "; position: relative; left: " + _left);
            if (ChildContent != null)
            {
                b.AddContent(16, ChildContent);
            }
            b.CloseElement();

            b.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(17, "\r\n\r\n\r\n");
        // The style block is emitted on every render and once per sidebar instance, after the
        // MudPaper rather than inside it.
        builder.AddMarkupContent(18, "<style>\r\n.sidebar-container {\r\n    display: flex;\r\n    background-color: #FAFAFA;\r\n    min-height: 100vh;\r\n}\r\n\r\n.sidebar {\r\n    height: 100%;\r\n    transition: width 0.3s ease;\r\n    overflow: visible;\r\n}\r\n</style>");
    }

    /// <summary>
    /// Only the toggle button calls this. _width and _left are derived from _isSidebarOpen, so all
    /// three must change together here or the inline styles fall out of step.
    /// </summary>
    private void ToggleSidebar()
    {
        _isSidebarOpen = !_isSidebarOpen;
        _width = _isSidebarOpen ? _widthOpen : _widthClose;
        _left = _isSidebarOpen ? _leftOpen : _leftClose;
    }
}
