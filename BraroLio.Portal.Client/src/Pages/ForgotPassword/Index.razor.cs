/*
 * Renders the forgot-password page. AuthorizeView sends signed-in users to RedirectToOrgHome.
 * Anonymous users see a landing image, a heading, an embedded iframe walkthrough and a Sign In
 * button. The _showLoading flag starts true, so a linear progress bar shows above the iframe. When
 * the iframe's load event fires, IFrameLoaded clears the flag, and the re-render that follows the
 * event hides the bar. The button calls SignIn, which hands off to the RedirectToSignIn navigation
 * extension.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.ForgotPassword;
/// <summary>
/// AllowAnonymous overrides Authorize, so the page is reachable without a session. Signed-in users
/// are redirected in the render tree instead.
/// </summary>
[Authorize]
[AllowAnonymous]
[Route("/forgotpassword")]
public class Index : ComponentBase
{
    [Inject]
    private NavigationManager NavManager { get; set; }
    [Inject]
    private IConfiguration Configuration { get; set; }

    /// <summary>
    /// True for the first render, so the progress bar is visible until the iframe loads. Nothing
    /// sets it back to true, so once hidden the bar stays hidden for the life of the component.
    /// </summary>
    private bool _showLoading = true;

    /// <summary>
    /// Bound to the Sign In button's OnClick. If no NavigationManager was injected, it returns
    /// without doing anything.
    /// </summary>
    public void SignIn()
    {
        var navManager = NavManager;
        if (navManager == null) return;
        navManager.RedirectToSignIn();
    }

    /// <summary>
    /// The event arguments are unused. Because the callback is created with this component as its
    /// receiver, Blazor re-renders the page after this handler runs, and that re-render applies the
    /// new flag value to the progress bar style.
    /// </summary>
    private void IFrameLoaded(ProgressEventArgs e)
    {
        _showLoading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // AuthorizeView picks the Authorized or NotAuthorized fragment from the cascaded
        // authentication state.
        __builder.OpenComponent<AuthorizeView>(0);
        __builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => builder =>
        {
            // Signed-in users never see the recovery page; only this redirect component renders.
            builder.OpenComponent<RedirectToOrgHome>(2);
            builder.CloseComponent();
        }));
        __builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => builder =>
        {
            // Outer landing container. It and the inner content div are both closed near the end
            // of the fragment, inner first.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "landing-img-container");

            builder.OpenComponent<MudImage>(6);
            builder.AddComponentParameter(7, "Class", "landing-img");
            builder.AddComponentParameter(8, "ObjectFit", ObjectFit.Cover);
            builder.AddComponentParameter(9, "Src", "img/portal/VelraniaScene.svg");
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "forgotpassword-content");

            builder.OpenComponent<AlsalioText>(12);
            builder.AddComponentParameter(13, "Typo", Typo.h5);
            builder.AddComponentParameter(14, "FontWeight", BraroLio.Portal.Model.Enums.TextFontWeight.Medium);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(16, "Change a password");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(17);
            // A fixed 600x400 box holding the progress bar and the iframe, with the iframe filling
            // it at 100% width and height.
            builder.AddComponentParameter(18, "Style", "margin-top:40px; width:600px; height:400px; background-color:rgb(253, 247, 245);align-items:center");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudProgressLinear>(20);
                // An empty value leaves the default display, so the bar shows. When _showLoading
                // is false, the style becomes "display: none;", which hides the bar without
                // removing it from the tree.
                itemBuilder.AddComponentParameter(21, "Style", $"display: {(_showLoading ? "" : "none")};");
                itemBuilder.AddComponentParameter(22, "Color", Color.Primary);
                itemBuilder.AddComponentParameter(23, "Indeterminate", true);
                itemBuilder.AddComponentParameter(24, "Class", "my-7");
                itemBuilder.CloseComponent();

                itemBuilder.OpenElement(25, "iframe");
                // The iframe's onload event is the only thing that calls IFrameLoaded.
                itemBuilder.AddAttribute(26, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, IFrameLoaded));
                itemBuilder.AddAttribute(27, "src", "https://app.tango.us/app/embed/46367651-d452-46b3-9ff8-3056306d5e44");
                // The sandbox tokens let the embedded page run scripts, open popups and keep its
                // own origin. It can navigate the top window only after a user gesture.
                itemBuilder.AddAttribute(28, "sandbox", "allow-scripts allow-top-navigation-by-user-activation allow-popups allow-same-origin");
                itemBuilder.AddAttribute(29, "security", "restricted");
                itemBuilder.AddAttribute(30, "title", "Alsalio C&I Portal Password Recovery Process");
                itemBuilder.AddAttribute(31, "width", "100%");
                itemBuilder.AddAttribute(32, "height", "100%");
                // Under this policy the full URL is sent only to the same origin; cross-origin
                // requests get just the origin, and an HTTPS-to-HTTP downgrade gets no referrer.
                itemBuilder.AddAttribute(33, "referrerpolicy", "strict-origin-when-cross-origin");
                itemBuilder.AddAttribute(34, "frameborder", "0");
                itemBuilder.AddAttribute(35, "webkitallowfullscreen", "webkitallowfullscreen");
                itemBuilder.AddAttribute(36, "mozallowfullscreen", "mozallowfullscreen");
                // Prefixed and standard fullscreen attributes are both set, so older and current
                // browsers each allow fullscreen.
                itemBuilder.AddAttribute(37, "allowfullscreen", "allowfullscreen");
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudItem>(38);
            builder.AddComponentParameter(39, "Style", "margin-top:40px;");
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudButton>(41);
                itemBuilder.AddComponentParameter(42, "Class", "mb-5 sign-in-up-button");
                itemBuilder.AddComponentParameter(43, "Style", "width:60%");
                itemBuilder.AddComponentParameter(44, "Variant", Variant.Filled);
                // Clicking the button runs SignIn.
                itemBuilder.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SignIn));
                itemBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(47, " Sign In ");
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Closes the content div, then the landing container, in reverse of the order they
            // were opened.
            builder.CloseElement();
            builder.CloseElement();

            // The bottom bar renders after both divs and appears only in the anonymous view.
            builder.OpenComponent<AlsalioPortalBottomBar>(48);
            builder.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
