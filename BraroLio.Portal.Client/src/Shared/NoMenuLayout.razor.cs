/*
 * Wraps the page body in an app bar without the navigation menu for signed-in users, and renders
 * the body bare for everyone else. It is itself nested inside MainLayout. The authorized branch
 * builds a MudLayout holding AlsalioPortalAppBar and MudMainContent. The unauthorized branch adds
 * Body directly.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
[Layout(typeof(MainLayout))]
public class NoMenuLayout : LayoutComponentBase
{
    /// <summary>
    /// A single default-constructed instance, kept for the component's lifetime and handed to the
    /// app bar as User on every render.
    /// </summary>
    AlsalioPortalAppBar.UserInfo _userInfo = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderWithAppBar));
        // Unauthenticated viewers still see the page content, just without the app bar around it.
        builder.AddAttribute(12, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => content => content.AddContent(13, Body)));
        builder.CloseComponent();
    }

    void RenderWithAppBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudLayout>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<AlsalioPortalAppBar>(4);
            layout.AddComponentParameter(5, "EnableNoNavMenu", "true");
            layout.AddComponentParameter(6, "User", _userInfo);
            // The handler is an empty lambda, so this layout ignores left-menu clicks from the app
            // bar.
            layout.AddComponentParameter(7, "LeftMenuClicked", EventCallback.Factory.Create<int>(this, (int _) => { }));
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(9);
            layout.AddAttribute(10, "ChildContent", (RenderFragment)(main => main.AddContent(11, Body)));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
