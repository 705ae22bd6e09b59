using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Provides extension methods for use with <see cref="NavigationManager"/>, specifically tailored for Blazor WebAssembly applications.
/// </summary>
public static class NavigationExtensionsWasm
{
    /// <summary>
    /// Initiates navigation to the sign-in page for a user using the default OpenID Connect provider
    /// integrated with the Alsalio application, while preserving the base URI as the return URL.
    /// </summary>
    /// <param name="navigationManager">
    /// The instance of <see cref="NavigationManager"/> used to handle navigation in the application.
    /// </param>
    /// <param name="provider">Optional provider whose additional parameters are passed to the login request.</param>
    public static void RedirectToSignIn(
        this NavigationManager navigationManager, DefaultOidcProvider? provider = null)
    {
        // A null navigation manager gives an empty return URL, and the navigation call below is
        // then skipped.
        var interactiveRequestOptions = new InteractiveRequestOptions
        {
            Interaction = InteractionType.SignIn,
            ReturnUrl = navigationManager?.BaseUri ?? string.Empty
        };

        if (provider != null)
        {
            // Only these five named parameters are forwarded; any other entries in
            // AdditionalProviderParameters are dropped.
            var parameters = new Dictionary<string, object?>();
            if (provider.AdditionalProviderParameters.TryGetValue("login_hint", out var loginHint))
            {
                parameters.TryAdd("login_hint", loginHint);
            }
            
            if (provider.AdditionalProviderParameters.TryGetValue("screen_hint", out var screenHint))
            {
                parameters.TryAdd("screen_hint", screenHint);
            }

            if (provider.AdditionalProviderParameters.TryGetValue("audience", out var audience))
            {
                parameters.TryAdd("audience", audience);
            }

            if (provider.AdditionalProviderParameters.TryGetValue("organization", out var organization))
            {
                parameters.TryAdd("organization", organization);
            }
            
            if (provider.AdditionalProviderParameters.TryGetValue("connection", out var connection))
            {
                parameters.TryAdd("connection", connection);
            }
            
            // The hints are nested under "extraQueryParams", which is the key the WebAssembly
            // authentication library reads for extra authorise-request parameters.
            interactiveRequestOptions.TryAddAdditionalParameter("extraQueryParams", parameters);
        }
        
        // "authentication/login" is relative, so it resolves against the app's base URI.
        navigationManager?.NavigateToLogin(
            "authentication/login",
            interactiveRequestOptions);
    }
}
