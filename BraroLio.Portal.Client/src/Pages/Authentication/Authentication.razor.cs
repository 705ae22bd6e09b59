/*
 * Handles every /authentication/{action} route by wrapping RemoteAuthenticatorView and supplying
 * the content for each authentication state. Both login-in-progress states show the same loader
 * image, and the registering and completing-logout states show nothing. The LogOut state clears
 * session storage and then sends the browser to the identity provider's logout endpoint, using the
 * authority and client id from configuration. A finished logout or a failed login both return the
 * user to the root page.
 */
using Blazored.SessionStorage;
using BraroLio.Portal.Controls.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using MudBlazor;

namespace BraroLio.Portal.Client.Pages.Authentication;
/// <summary>
/// AllowAnonymous takes precedence over Authorize, so signed-out users can reach this route, which
/// they need in order to log in.
/// </summary>
[Authorize]
[AllowAnonymous]
[Route("/authentication/{action}")]
public class Authentication : ComponentBase
{
    /// <summary>
    /// Bound from the {action} route segment, so /authentication/logout gives "logout".
    /// RemoteAuthenticatorView uses this value to choose which state fragment to render.
    /// </summary>
    [Parameter] public string Action { get; set; }
    [Inject]
    private ISyncSessionStorageService sessionStorage { get; set; }
    [Inject]
    private IConfiguration Configuration { get; set; }
    [Inject]
    private NavigationManager Navigation { get; set; }

    private string InvitationEmail { get; set; }

    protected override Task OnInitializedAsync()
    {
        // Reads the login_hint query value of the current URL.
        InvitationEmail = Navigation.GetQueryString("login_hint");
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Sequence numbers are fixed literals, so the renderer can match frames between renders when
    /// it diffs.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<RemoteAuthenticatorView>(0);
        __builder.AddComponentParameter(1, "Action", Action);
        // LoggingIn and CompletingLoggingIn render the same 150x150 loader inside a
        // loading-container div.
        __builder.AddAttribute(2, "LoggingIn", (RenderFragment)(builder =>
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "loading-container");
            builder.OpenComponent<MudImage>(5);
            builder.AddComponentParameter(6, "Width", 150);
            builder.AddComponentParameter(7, "Height", 150);
            builder.AddComponentParameter(8, "Src", "img/portal/loader.svg");
            builder.CloseComponent();
            builder.CloseElement();
        }));
        __builder.AddAttribute(9, "CompletingLoggingIn", (RenderFragment)(builder =>
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "loading-container");
            builder.OpenComponent<MudImage>(12);
            builder.AddComponentParameter(13, "Width", 150);
            builder.AddComponentParameter(14, "Height", 150);
            builder.AddComponentParameter(15, "Src", "img/portal/loader.svg");
            builder.CloseComponent();
            builder.CloseElement();
        }));
        // These empty fragments replace the view's default content, so nothing shows during these
        // states.
        __builder.AddAttribute(16, "Registering", (RenderFragment)(builder =>
        {
        }));
        __builder.AddAttribute(17, "CompletingLogOut", (RenderFragment)(builder =>
        {
        }));
        __builder.AddAttribute(18, "LogOut", (RenderFragment)(builder =>
        {
            // Clearing session storage also removes the InvitationToken and OrgCode entries that
            // the root page reads after login.
            sessionStorage.Clear();
            var authority = Configuration["Auth0:Authority"];
            var client_Id = Configuration["Auth0:ClientId"];
            // The URL has the form {authority}/v2/logout?client_id={id}&returnTo={base URI}, so
            // the provider sends the browser back to the app root once it has signed the user out.
            Navigation.NavigateTo($"{authority}/v2/logout?client_id={client_Id}&returnTo={Navigation.BaseUri}", forceLoad: false);
        }));
        __builder.AddAttribute(19, "LogOutSucceeded", (RenderFragment)(builder =>
        {
            // InvokeAsync queues the navigation on the renderer's dispatcher instead of running it
            // inside rendering. The task is discarded, not awaited.
            _ = InvokeAsync(() => Navigation.NavigateTo("/", false, false));
        }));
        // The failure message passed in as context is ignored, and the user is sent to the root
        // page.
        __builder.AddAttribute(20, "LogInFailed", (RenderFragment<string>)(context => builder =>
        {
            _ = InvokeAsync(() => Navigation.NavigateTo("/", false, false));
        }));
        __builder.CloseComponent();
    }
}
