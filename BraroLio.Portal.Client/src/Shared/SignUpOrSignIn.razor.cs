/*
 * An authorized-only page that builds its title from an optional org code and offers sign up, log
 * in or a forgot-password link. Sign up and log in each set parameters on the shared OIDC provider
 * from the cascaded client config, then redirect to sign-in with that provider.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Shared;

[Authorize]
public partial class SignUpOrSignIn : ComponentBase  // NOSONAR
{
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] private DefaultOidcProvider DefaultOidcProvider { get; set; } = null!;

    [Parameter]
    public string OrgCode { get; set; } = string.Empty;

    [CascadingParameter] public ClientConfig? ClientConfig { get; set; }

    private string Title { get; set; } = "Welcome to Customer Portal";

    /// <summary>
    /// Title keeps its default unless OrgCode is set; for example, OrgCode "X1" gives "You've got
    /// an invite to X1".
    /// </summary>
    protected override void OnParametersSet()
    {
        if (!string.IsNullOrEmpty(OrgCode))
        {
            Title = "You've got an invite to " + OrgCode;
        }

        base.OnParametersSet();
    }

    public void SignUp()
    {
        DefaultOidcProvider?.AddSignUpParameters(ClientConfig);
        NavManager?.RedirectToSignIn(DefaultOidcProvider);
    }

    public void LogIn()
    {
        DefaultOidcProvider?.AddLoginParameters(ClientConfig);
        NavManager?.RedirectToSignIn(DefaultOidcProvider);
    }

    [Inject] private NavigationManager? NavManager { get; set; }
    public void NavigateForgotPassword()
    {
        NavManager?.NavigateTo("/forgotpassword");
    }
}
