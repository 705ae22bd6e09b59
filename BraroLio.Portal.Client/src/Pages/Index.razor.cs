/*
 * Serves the root route. For a signed-in user it logs in through the portal service, resolves any
 * pending invitation and navigates to an organization. A user with no organization gets an
 * access-denied error page, and anonymous users get SignUpOrSignIn. After every await,
 * _navigationInProgress is checked again, so once a navigation has started the rest of the work is
 * skipped.
 */
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.SessionStorage;
using BraroLio.Portal.Client.Shared;
using MudBlazor;

namespace BraroLio.Portal.Client.Pages;
[Authorize]
[AllowAnonymous]
[Route("/")]
public class Index : ComponentBase
{
    /// <summary>
    /// Set when an invitation navigation starts. Nothing here resets it, so later parameter updates
    /// return at once.
    /// </summary>
    private bool _navigationInProgress = false;
    private bool _isLoading = false;
    /// <summary>
    /// Cleared at the start of every pass and set only when the login has no organizations. It
    /// drives the error page in the Authorized fragment.
    /// </summary>
    private bool _isUserHasNoOrg = false;

    [Inject]
	public AlsalioPortalService AlsalioPortalService { get; set; }
    [CascadingParameter]
    private Task<AuthenticationState> AuthenticationState { get; set; }
    [Inject]
    private ISyncSessionStorageService SessionStorage { get; set; }
    [Inject]
    private NavigationManager NavManager { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        _isUserHasNoOrg = false;
        // Checked again after each await below, because an earlier pass may have started a
        // navigation while this one was waiting.
        if (_navigationInProgress) return;
        Console.WriteLine("Index OnParametersSetAsync");
        await base.OnParametersSetAsync();
        // The cascading state is null when no authentication cascade exists above this page, so
        // there is no user to look up.
        if (AuthenticationState == null)
        {
            _isLoading = false;
            return;
        }
        var auth = await AuthenticationState;
        if (_navigationInProgress) return;
        if (!auth.User.IsAuthenticated())
        {
            _isLoading = false;
            return;
        }
        var login = await AlsalioPortalService.LoginAsync(auth.User, false);
        if (_navigationInProgress) return;
        // The invitation step may start a navigation, in which case org navigation below is
        // skipped.
        await HandleInvitationAsync(login);
        if (_navigationInProgress) return;

        // Prefers LastOrg if it is in Orgs, otherwise the first org. With Orgs ["A","B"] and
        // LastOrg "B", it picks "B". With LastOrg "C", FirstOrDefault returns null and "A" is
        // used.
        if (login.Orgs.Count > 0)
        {
            var org = login.Orgs.FirstOrDefault(x => x == login.LastOrg);
            var orgCode = !string.IsNullOrEmpty(org) ? org : login.Orgs.First();
            // DefaultHome is a static value shared through NavigationExtensions, assigned before
            // the navigation call.
            NavigationExtensions.DefaultHome = login.DefaultHome;
            NavigationExtensions.NavigateToOrg(AlsalioPortalService.Navigation().Manager, orgCode, true);
        }
        else
        {
            _isUserHasNoOrg = true;
            // Clearing _isLoading renders the AuthorizeView, whose Authorized fragment shows the
            // error page because _isUserHasNoOrg is set.
            _isLoading = false; //show error widget
        }
    }

    private async Task HandleInvitationAsync(AuthenticatedUserService login)
    {
        // If SessionStorage is null, both values fall back to empty strings. Both keys must be
        // non-empty for the session invitation path. The logout page clears both keys along with
        // the rest of session storage.
        var invitationToken = SessionStorage?.GetItemAsString("InvitationToken") ?? string.Empty;
        var orgCode = SessionStorage?.GetItemAsString("OrgCode") ?? string.Empty;
        if (!string.IsNullOrEmpty(orgCode) && !string.IsNullOrEmpty(invitationToken))
        {
            _navigationInProgress = true;
            NavigationExtensions.NavigateInvitationAccept(AlsalioPortalService.Navigation().Manager, orgCode, invitationToken);
        }
        else if(!string.IsNullOrEmpty(login.InvitationLink))
        {
            // The flag is set only when a NavigationManager exists, since only then does the
            // navigation actually happen.
            _navigationInProgress = NavManager != null;
            NavManager?.NavigateTo(login.InvitationLink, forceLoad: true);
        }
        // Nothing in the method is awaited; this keeps the async Task signature the caller awaits.
        await Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if(_isLoading)
        {
            __builder.OpenComponent<MudProgressCircular>(0);
            __builder.AddComponentParameter(1, "Color", Color.Success);
            __builder.AddComponentParameter(2, "Indeterminate", true);
            __builder.CloseComponent();
            return;
        }
        __builder.OpenComponent<AuthorizeView>(3);
        __builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(context => builder =>
        {
            // Otherwise the Authorized fragment renders nothing, while the org navigation started
            // above takes over.
            if (_isUserHasNoOrg)
            {
                builder.OpenComponent<AlsalioErrorPage>(5);
                builder.AddComponentParameter(6, "ErrorMessage", "accessdenied");
                builder.AddComponentParameter(7, "FullScreen", true);
                builder.CloseComponent();
            }
        }));
        __builder.AddAttribute(8, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => builder =>
        {
            builder.OpenComponent<SignUpOrSignIn>(9);
            builder.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
