/*
 * After the base page's parameter handling, keeps the app base URI and the resolved authentication
 * state in fields.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Admin.Developer;

public partial class MySecurity :MenuPageComponentBase 
{
    AuthenticationState? _authenticationState;
    Uri? _baseUri;
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // A null NavManager yields an empty string, which this Uri constructor rejects with a
        // UriFormatException.
        _baseUri = new Uri(NavManager?.BaseUri ?? string.Empty);
        _authenticationState = await AuthState;
    }
}
