/*
 * On initialization, checks any invitation given in the route parameters, prepares the OIDC
 * provider for sign-up, and then either sends the user to the error page or redirects to sign-in.
 * The provider parameters must be set before RedirectToSignIn runs, because that call receives the
 * provider. Any exception also ends on the error page, carrying its message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Shared;

[Authorize]  // NOSONAR
public partial class RedirectToSignup : AppPageComponentBase
{
    [Parameter]
    public string OrgCode { get; set; } = string.Empty;

    [Parameter]
    public string InvitationCode { get; set; } = string.Empty;

    [Inject] private DefaultOidcProvider DefaultOidcProvider { get; set; } = null!;
    [Inject] private AlsalioPortalService AlsalioPortalService { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var inviteData = new Model.Interface.InvitationDataDto();

            var clientConfig = AlsalioPortalService.Navigation().ClientConfig();

            // The joined string is non-empty when either code is set, so OrgCode "" with
            // InvitationCode "abc" still triggers validation.
            if (!string.IsNullOrEmpty(OrgCode + InvitationCode))
            {
                inviteData = await AlsalioPortalService.Api.IsValidInvite(OrgCode, InvitationCode);
                DefaultOidcProvider?.AdditionalProviderParameters.Add("login_hint", inviteData.Email);
            }

            DefaultOidcProvider?.AddSignUpParameters(clientConfig);

            // When both codes are empty, the outcome depends on the default Valid value of a
            // freshly created InvitationDataDto.
            if (!inviteData.Valid)
            {
                NavManager?.NavigateErrorPage(inviteData.ErrorMessage);
                return;
            }

            NavManager?.RedirectToSignIn(DefaultOidcProvider);
        }
        catch (Exception ex)
        {
            NavManager?.NavigateErrorPage(ex.Message);
            // The error page navigation reports the failure; the exception is not rethrown.
        }
    }
}
