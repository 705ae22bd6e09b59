/*
 * Runs the page where a visitor accepts an invitation to an organization identified by the route's
 * org code and token. On initialization it checks the invite with the portal API and stores the
 * code and token in session storage. It also looks up the organization's display name in the
 * cached list and, for a signed-in user, logs them in and checks that their email matches the
 * invite. Rendering shows only a spinner until that finishes, then a logo bar, a greeting, an
 * Accept button and any error; signed-out visitors get RedirectToSignup instead. The shared
 * _errorMessage ties the parts together, since it both disables the button and fills the alert.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Security.Claims;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Invitations
{
    /// <summary>
    /// AllowAnonymous lets signed-out visitors reach the page at all, so the AuthorizeView below
    /// can choose between its Authorized and NotAuthorized branches.
    /// </summary>
    [Authorize()]
    [AllowAnonymous()]
    [Route("/org/{OrgCode}/invitation/accept/{Token}")]
    public class Accept :ComponentBase
    {       
        [CascadingParameter]
        private Task<AuthenticationState> AuthenticationState { get; set; } = default!;

        [CascadingParameter] public ClientConfig ClientConfig { get; set; }

        [CascadingParameter]
        public MainLayout Layout { get; set; }

        [Inject]
        private ISyncSessionStorageService SessionStorage { get; set; }

        [Inject]
        private AlsalioPortalService AlsalioPortalService { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Parameter]
        public string OrgCode { get; set; } = string.Empty;
        [Parameter]
        public string Token { get; set; } = string.Empty;

        /// <summary>
        /// Any non-empty value disables the Accept button and shows the error alert. It can be set
        /// by the invite check, by the email mismatch check or by a failed accept.
        /// </summary>
        private string _errorMessage { get; set; } = string.Empty;

        private string UserName { get; set; } = string.Empty;
        private string PictureUrl { get; set; } = string.Empty;
        private string OrgName { get; set; } = string.Empty;

        [Inject]
        private IService PortalService { get; set; }

        private InvitationDataDto PendingInvitation { get; set;}

        /// <summary>
        /// The logo comes from the client configuration, not from the organization named in the
        /// route.
        /// </summary>
        protected string? OrgLogo
        {
            get => ClientConfig.MenuPageLogoWebUrl;
        }

        /// <summary>
        /// Starts true so that the first render, which happens before OnInitializedAsync completes
        /// its awaits, shows only the spinner.
        /// </summary>
        private bool _isloading { get; set; } = true;

        [Inject] private DefaultOidcProvider DefaultOidcProvider { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diffing can match frames across
            // renders, including those inside the conditional branches.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => container =>
            {
                container.OpenComponent<AlsalioContainer>(2);
                container.AddComponentParameter(3, "Class", "py-10");
                container.AddComponentParameter(4, "MaxWidth", MaxWidth.Small);
                container.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudPaper>(6);
                    paper.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudGrid>(8);
                        grid.AddComponentParameter(9, "Spacing", 0);
                        grid.AddComponentParameter(10, "Class", "d-flex justify-center");
                        grid.AddAttribute(11, "ChildContent", (RenderFragment)(items =>
                        {
                            if (_isloading)
                            {
                                items.OpenComponent<MudItem>(12);
                                items.AddComponentParameter(13, "md", 10);
                                items.AddComponentParameter(14, "Style", "display:flex; justify-content:center; align-items:center; min-height:350px");
                                items.AddAttribute(15, "ChildContent", (RenderFragment)(progress =>
                                {
                                    progress.OpenComponent<MudProgressCircular>(16);
                                    progress.AddComponentParameter(17, "Color", Color.Primary);
                                    progress.AddComponentParameter(18, "Size", Size.Small);
                                    progress.AddComponentParameter(19, "Indeterminate", true);
                                    progress.CloseComponent();
                                }));
                                items.CloseComponent();
                                // Returning here ends the grid's content early, so while loading
                                // nothing but the spinner item is emitted.
                                return;
                            }

                            // The logo bar is added only when the route carries an org code.
                            if (!string.IsNullOrEmpty(OrgCode))
                            {
                                items.OpenElement(20, "div");
                                items.AddAttribute(21, "style", "display:flex; align-items:center; justify-content:center; width: 100%; height: 70px; background-color:var(--mud-palette-appbar-background); padding:20px;margin-bottom:10px");
                                items.OpenComponent<MudImage>(22);
                                items.AddComponentParameter(23, "Src", OrgLogo);
                                items.AddComponentParameter(24, "Style", "max-width: 150px; max-height: 40px;");
                                items.CloseComponent();
                                items.CloseElement();
                            }

                            items.OpenComponent<MudItem>(25);
                            items.AddComponentParameter(26, "md", 12);
                            items.AddComponentParameter(27, "Style", "display:flex; justify-content:center; align-items:center");
                            items.AddAttribute(28, "ChildContent", (RenderFragment)(greeting =>
                            {
                                greeting.OpenComponent<AlsalioText>(29);
                                greeting.AddComponentParameter(30, "Class", "mb-5 mt-5 mx-2");
                                greeting.AddComponentParameter(31, "Typo", Typo.body1);
                                greeting.AddComponentParameter(32, "FontWeight", TextFontWeight.Bold);
                                greeting.AddComponentParameter(33, "Style", "text-align:center");
                                greeting.AddAttribute(34, "ChildContent", (RenderFragment)(text =>
                                {
                                    // OrgName stays empty when no cached organization has exactly
                                    // this OrgCode.
                                    text.AddContent(35, $"Hi {UserName}, you're invited to {OrgName}. Please click the button below to accept the invitation");
                                }));
                                greeting.CloseComponent();
                            }));
                            items.CloseComponent();

                            items.OpenComponent<MudItem>(36);
                            items.AddComponentParameter(37, "md", 10);
                            items.AddComponentParameter(38, "Style", "display:flex; justify-content:center; align-items:center;margin:20px 0 30px 0");
                            items.AddAttribute(39, "ChildContent", (RenderFragment)(button =>
                            {
                                button.OpenComponent<AlsalioProcessButton>(40);
                                // Any error found during initialization, such as an invalid invite
                                // or an email mismatch, keeps the button disabled.
                                button.AddComponentParameter(41, "Disabled", !string.IsNullOrEmpty(_errorMessage));
                                button.AddComponentParameter(42, "Text", "Accept");
                                button.AddComponentParameter(43, "Color", Color.Secondary);
                                // The button receives AcceptInvitation as a delegate and gets back
                                // its bool result.
                                button.AddComponentParameter(44, "OnClick", (Func<Task<bool>>)AcceptInvitation);
                                button.AddComponentParameter(45, "Success", "Accepted");
                                button.CloseComponent();
                            }));
                            items.CloseComponent();

                            if (!string.IsNullOrEmpty(_errorMessage))
                            {
                                items.OpenComponent<MudItem>(46);
                                items.AddComponentParameter(47, "md", 10);
                                items.AddComponentParameter(48, "Style", "display:flex; justify-content:center; align-items:center;padding: 0 0 20px 0");
                                items.AddAttribute(49, "ChildContent", (RenderFragment)(alert =>
                                {
                                    alert.OpenComponent<MudAlert>(50);
                                    alert.AddComponentParameter(51, "Severity", Severity.Error);
                                    alert.AddComponentParameter(52, "Dense", true);
                                    alert.AddComponentParameter(53, "Class", "my-2");
                                    alert.AddAttribute(54, "ChildContent", (RenderFragment)(message =>
                                    {
                                        message.AddContent(55, _errorMessage);
                                    }));
                                    alert.CloseComponent();
                                }));
                                items.CloseComponent();
                            }
                        }));
                        grid.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                container.CloseComponent();
            }));
            // Signed-out visitors are handed the org code and token so the sign-up flow can carry
            // the invitation along.
            builder.AddAttribute(56, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => redirect =>
            {
                redirect.OpenComponent<RedirectToSignup>(57);
                redirect.AddComponentParameter(58, "OrgCode", OrgCode);
                redirect.AddComponentParameter(59, "InvitationCode", Token);
                redirect.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            _isloading = true;
            // Hides the layout's drawer for this page.
            Layout.ShowDrawer = false;
            // Starts as an empty DTO so the later email comparison has an object even when no
            // validation call is made.
            InvitationDataDto pendingInvitation = new InvitationDataDto();

            // Concatenation makes this true when either value is non-empty. For example, OrgCode
            // "abc" with an empty Token gives "abc", so the API is still called.
            if (!string.IsNullOrEmpty(OrgCode + Token))
            {
                pendingInvitation = await AlsalioPortalService.Api.IsValidInvite(OrgCode, Token);
                if(!pendingInvitation.Valid)
                {
                    // An invalid invite surfaces the API's own message as the page error.
                    _errorMessage = pendingInvitation.ErrorMessage;
                }
            }

            if (!string.IsNullOrEmpty(Token))
            {
                // Keeps the token in session storage under "InvitationToken". AcceptInvitation
                // removes this key only after a successful accept.
                SessionStorage.SetItemAsString("InvitationToken", Token);
            }

            if (!string.IsNullOrEmpty(OrgCode))
            {
                SessionStorage.SetItemAsString("OrgCode", OrgCode);
            }

            // Reads organizations from the cached API to resolve the display name for the
            // greeting.
            QueryResult<OrgItemDto> alsalioOrgList = await AlsalioPortalService.MemoryCacheApi.GetOrganizations();
            if (alsalioOrgList != null && alsalioOrgList.Items.Any())
            {
                // The match is an exact, case-sensitive comparison on OrgCode, and the empty
                // string is used when nothing matches.
                OrgName = alsalioOrgList.Items.FirstOrDefault(x => x.OrgCode == OrgCode)?.OrgName ?? string.Empty;
            }

            // Only an authenticated user goes through the login and email check below.
            if (AuthenticationState != null)
            {
                var user = (await AuthenticationState).User;
                if (user?.Identity?.IsAuthenticated == true)
                {
                    AuthenticatedUserService? au = await AlsalioPortalService.LoginAsync(user, false);
                    UserName = au.Name;
                    if (string.IsNullOrEmpty(_errorMessage) && !au.Email.Trim().Equals(pendingInvitation.Email.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        _errorMessage = "Please do not accept invite for another user. Please sign out and try again using the correct email associated with this invite. Email: " + pendingInvitation.Email;
                    }
                }
            }
            
            await base.OnInitializedAsync();
            // Cleared only after every await above has finished, so the re-render Blazor performs
            // when initialization completes shows the full content.
            _isloading = false;
        }
       
        public void SignUp()
        {
            // Prefills the provider's login with the invitation email through the login_hint
            // parameter, then adds the sign-up parameters from the client config before
            // redirecting.
            DefaultOidcProvider?.AdditionalProviderParameters.Add("login_hint", PendingInvitation?.Email);
            DefaultOidcProvider?.AddSignUpParameters(ClientConfig);
            NavManager?.RedirectToSignIn(DefaultOidcProvider);
        }

        public void SignIn()
        {
            // Same redirect as SignUp but without a login_hint.
            DefaultOidcProvider?.AddSignUpParameters(ClientConfig);
            NavManager?.RedirectToSignIn(DefaultOidcProvider);
        }

        /// <summary>
        /// Returns true on success for AlsalioProcessButton's "Accepted" state. It first clears the
        /// error, so a retry starts clean.
        /// </summary>
        public async Task<bool> AcceptInvitation()
        {
            try
            {
                _errorMessage = string.Empty;
                var user = await PortalService.AcceptInvite(OrgCode, Token);
                // A null user or a non-positive UserId counts as failure.
                if (user == null || user.UserId <= 0)
                {
                    _errorMessage = "Failed to accept the invitation. Please contact to the administrator.";                                       
                    return false;
                }

                // The stored keys are removed only on success, so a failed attempt leaves the org
                // code and token in session storage.
                SessionStorage?.RemoveItems(["OrgCode", "InvitationToken"]);
                NavManager?.NavigateToOrg(OrgCode, true);
                return true;
            }
            catch (Exception)
            {
                _errorMessage = "Failed to accept the invitation. Please contact to the administrator.";
                return false;
            }

        }
    }
}
