/*
 * Guards page content. Once the user is authenticated, it resolves an OrgService for the user and
 * Org, checks Permission on Resource, and runs the OnSecured and OnSecuredAsync callbacks.
 * OnParametersSetAsync records the result in _currentSecurityState, and BuildRenderTree reads it:
 * on success ChildContent is rendered inside ErrorWrapper with the OrgService cascaded to it, and
 * on failure a RedirectToErrorPage is rendered with a message. After rendering, OnCompleted is
 * raised once with the resolved service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Controls.GeneralControls
{
    [Authorize]
    public class AlsalioSecurePage : ComponentBase
    {
        /// <summary>
        /// BuildRenderTree has no case for InProgress, so the authorized branch renders nothing
        /// while the checks are running.
        /// </summary>
        private enum SecurityState
        {
            InProgress,
            Completed,
            FailedBadTenant,
            FailedBadOrg,
            FailedBadResource,
            FailedError

        }

        private SecurityState _currentSecurityState = SecurityState.InProgress;

        [Parameter][EditorRequired] public string Org { get; set; } = string.Empty;
        [Parameter][EditorRequired] public string Resource { get; set; } = string.Empty;
        [Parameter] public string? Roles { get; set; }


        [Parameter] [EditorRequired] public Model.Permission Permission { get; set; }

        /// <summary>
        /// When both callbacks are set, OnSecured runs first and then OnSecuredAsync, both before
        /// the state becomes Completed.
        /// </summary>
        [Parameter] public Func<OrgService, Task>? OnSecuredAsync { get; set; }
        [Parameter] public Action<OrgService>? OnSecured { get; set; }

        [CascadingParameter] public required Task<AuthenticationState> AuthState {  get; set; }

        private OrgService? _OrgService;

        [Inject] private AlsalioPortalService AlsalioPortalService { get; set; } = null!;

        [Parameter] public EventCallback<OrgService> OnCompleted { get; set; }
        /// <summary>
        /// Never reset, so OnCompleted fires at most once per component instance, even if later
        /// parameter sets resolve a new OrgService.
        /// </summary>
        private bool _OrgServiceRendered;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// The body is empty, so the Log calls below produce no output, unlike the
        /// Console.WriteLine calls in OnAfterRenderAsync.
        /// </summary>
        private void Log(string msg)
        {
        }
        protected override async Task OnParametersSetAsync()
        {
            Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnParamSet");
            // Reset on every parameter set. While the awaits below are pending, Blazor renders
            // with InProgress, so the content is hidden until the checks finish again.
            _currentSecurityState = SecurityState.InProgress;
            await base.OnParametersSetAsync();
            Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - after base");
            try
            {
                Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - pre auth state");
                var authstate = await AuthState;
                var user = authstate?.User;
                Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - post auth state");
                // A missing user maps to FailedBadResource, which shows "AccessDenied".
                if (user == null)
                {
                    _currentSecurityState = SecurityState.FailedBadResource;
                    return;
                }

                Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - PreOrg OrgAsync");
                _OrgService = await AlsalioPortalService.OrgAsync(user, Org);
                Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - post OrgAsync");
                if (_OrgService == null)
                {
                    Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - Org Service Is null");
                    _currentSecurityState = SecurityState.FailedBadResource;
                    return;
                }

                // A null, empty or whitespace Resource grants access without calling
                // AllowedAccess; any other value is checked against Permission.
                bool allowedAccess = string.IsNullOrWhiteSpace(Resource);
                if (!allowedAccess) 
                {                    
                    allowedAccess = await _OrgService.AllowedAccess( Resource, Permission, true);                    
                }

                if (allowedAccess) 
                {
                    Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - allowed");
                    if (OnSecured != null)
                    {
                        Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnSecured");
                        OnSecured(_OrgService);
                        Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnSecured done ");
                    }
                    if (OnSecuredAsync != null)
                    {
                        Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnSecuredAsync");
                        await OnSecuredAsync(_OrgService);
                        Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnSecuredAsync done");
                    }
                    _currentSecurityState = SecurityState.Completed;
                }
                else
                {
                    Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - Not allowed");
                    _currentSecurityState = SecurityState.FailedBadResource;
                }
            }
            catch (Exception )
            {
                _currentSecurityState = SecurityState.FailedError;
            }
            Log($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - exit");

        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // This depends only on _OrgService being set, not on the security state. So
            // OnCompleted also fires when access was denied, or when a callback threw after the
            // service was resolved.
            if (!_OrgServiceRendered && _OrgService != null)
            {
                _OrgServiceRendered = true;
                Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnCompleted");
                await OnCompleted.InvokeAsync(_OrgService);
                Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff}:Alsalio secure Page - OnCompleted");
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null Roles leaves AuthorizeView requiring only an authenticated user. Users who
            // fail it get the NotAuthorized redirect to "AccessDenied".
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddComponentParameter(1, "Roles", Roles);
            builder.AddAttribute(2, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                switch (_currentSecurityState)
                {
                    case SecurityState.Completed:
                        // Cascades the resolved OrgService so that descendants inside ChildContent
                        // can receive it.
                        authorized.OpenComponent<CascadingValue<OrgService>>(3);
                        authorized.AddComponentParameter(4, "Value", _OrgService);
                        authorized.AddAttribute(5, "ChildContent", (RenderFragment)(cascade =>
                        {
                            cascade.OpenComponent<ErrorWrapper>(6);
                            cascade.AddAttribute(7, "ChildContent", (RenderFragment)(wrapper => wrapper.AddContent(8, ChildContent)));
                            cascade.CloseComponent();
                        }));
                        authorized.CloseComponent();
                        break;
                    case SecurityState.FailedBadTenant:
                        AddErrorRedirect(authorized, 9, "BadTenant");
                        break;
                    case SecurityState.FailedBadOrg:
                        AddErrorRedirect(authorized, 12, "InvalidOrg");
                        break;
                    case SecurityState.FailedError:
                        AddErrorRedirect(authorized, 15, "Error Occurred");
                        break;
                    case SecurityState.FailedBadResource:
                        AddErrorRedirect(authorized, 18, "AccessDenied");
                        break;
                }
            }));
            builder.AddAttribute(21, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
                AddErrorRedirect(notAuthorized, 22, "AccessDenied")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses three sequence numbers starting at sequence. For example, 9 gives 9, 10 and 11,
        /// which is why the callers space their starting values three apart.
        /// </summary>
        private static void AddErrorRedirect(RenderTreeBuilder builder, int sequence, string errorMessage)
        {
            builder.OpenComponent<RedirectToErrorPage>(sequence);
            builder.AddComponentParameter(sequence + 1, "ErrorMessage", errorMessage);
            builder.AddComponentParameter(sequence + 2, "IsAlsalioSecurePage", true);
            builder.CloseComponent();
        }
    }
}
