/*
 * Shows a Deactivate/Activate switch for a user or login profile and calls the API to change its
 * status. On initialization the cascaded OrgService is awaited, and an update permission is
 * checked against a route chosen by ContentType. Each time parameters are set, the switch position
 * is derived again from DisplayUser.LoginStatus. Toggling the switch sends the current position to
 * SetLoginStatus, which calls the user or login endpoint, replaces DisplayUser with the returned
 * record and passes it to the parent through GetUserList.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

[Authorize]
public class ActivationComponent:ComponentBase
{
    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }
    [Parameter] public required ProfileContentType ContentType { get; set; }
    /// <summary>
    /// SetModelFromData replaces this with the API result after a status change, so the local copy
    /// can differ from the parent's until the parent supplies a new value.
    /// </summary>
    [Parameter] public required CommonUserProfile.UserDisplay DisplayUser {  get; set; } = new CommonUserProfile.UserDisplay();
    [Inject] private AlsalioPortalService AlsalioPortalService { get; set; }

    /// <summary>
    /// Receives the updated UserDisplay after each successful status change, except when
    /// ContentType is MyProfile.
    /// </summary>
    [Parameter] public EventCallback<CommonUserProfile.UserDisplay> GetUserList { get; set; }
    private OrgService? _orgService;
    private bool _isLoading;
    private bool _statusChangeError;

    /// <summary>
    /// True for Active or Locked logins. It is both the shown position and the argument to
    /// SetLoginStatus, where true leads to a deactivate call.
    /// </summary>
    private bool ActiveSwitch {  get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "Style", "justify-content: end; align-items: center; background-color:transparent;");
        builder.AddAttribute(2, "ChildContent", new RenderFragment(outer =>
        {
            outer.OpenComponent<MudItem>(3);
            outer.AddComponentParameter(4, "Class", "d-flex");
            outer.AddComponentParameter(5, "Style", "justify-content: end; align-items: center");
            outer.AddAttribute(6, "ChildContent", new RenderFragment(inner =>
            {
                inner.OpenComponent<MudText>(7);
                inner.AddComponentParameter(8, "Class", "mr-3");
                inner.AddComponentParameter(9, "Typo", Typo.body2);
                inner.AddAttribute(10, "ChildContent", new RenderFragment(text => text.AddContent(11, "Deactivate")));
                inner.CloseComponent();

                // The switch is not two-way bound: ValueChanged drops the new value and only
                // triggers OnActivationChanged, and Value keeps showing ActiveSwitch.
                inner.OpenComponent<MudSwitch<bool>>(13);
                inner.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnActivationChanged));
                inner.AddComponentParameter(15, "Value", ActiveSwitch);
                inner.AddComponentParameter(16, "Color", Color.Primary);
                // The switch is disabled on the viewer's own profile, for the signed-in user's own
                // login, without update permission (_canUpdateUser starts false until the check
                // returns true), or while a request runs.
                var disabled = ContentType == ProfileContentType.MyProfile
                               || DisplayUser.LoginId == _orgService?.UserDataDto?.LoginId
                               || !_canUpdateUser
                               || _isLoading;
                inner.AddComponentParameter(17, "Disabled", disabled);
                inner.AddComponentParameter(18, "Style", "margin-right: 0");
                inner.CloseComponent();

                inner.OpenComponent<MudText>(20);
                inner.AddComponentParameter(21, "Typo", Typo.body2);
                inner.AddAttribute(22, "ChildContent", new RenderFragment(text => text.AddContent(23, "Activate")));
                inner.CloseComponent();
            }));
            outer.CloseComponent();

            outer.OpenComponent<AlsalioErrorMessage>(25);
            outer.AddComponentParameter(26, "Message", "Error changing login status");
            outer.AddComponentParameter(27, "Size", AlsalioErrorMessage.ErrorSize.Large);
            outer.AddComponentParameter(28, "Visible", _statusChangeError);
            outer.CloseComponent();
        }));
        builder.CloseComponent();
    }
  
    protected override async Task OnInitializedAsync()
    {
        if (OrgServiceProvider is null) return;
        _orgService = await OrgServiceProvider;
        if (_orgService == null) return;
        await base.OnInitializedAsync();
        // User content checks "/org/user" and Login content checks "/core/logins". Any other type,
        // such as MyProfile, gets false without a call. The early returns above also leave it
        // false.
        _canUpdateUser = ContentType == ProfileContentType.User? await _orgService.AllowedAccess("/org/user", Permission.Update): ContentType == ProfileContentType.Login? await _orgService.AllowedAccess("/core/logins",Permission.Update):false;
    }

    private bool _canUpdateUser = false;
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if(OrgServiceProvider is null) return;
        _orgService = await OrgServiceProvider;
        SetActiveStatus();
    }

    private async void OnActivationChanged()
    {
       // Sends the position before the toggle: a switch showing active (true) causes a deactivate
       // call.
       await SetLoginStatus(ActiveSwitch);
    }

    private async Task SetLoginStatus(bool isActivate)
    {
        if (_orgService == null) return;
        var data = new CommonUserProfile.UserDisplay();
        try
        {
            // The guard returns before _isLoading is set, so a skipped call leaves no loading
            // state.
            if (DisplayUser.LoginId == _orgService.UserDataDto.LoginId) return;

            _isLoading = true;


            // User content calls the user endpoint keyed by UserId and copies UserId onto the
            // result. Login content calls the login endpoint keyed by LoginId. Any other type
            // leaves data as a new empty UserDisplay, which still replaces DisplayUser.
            switch (ContentType)
            {
                case ProfileContentType.User:
                    if (isActivate)
                    {
                        data = (CommonUserProfile.UserDisplay)await _orgService.Api.User[DisplayUser.UserId].DeActivateAsync();
                        data.UserId = DisplayUser.UserId;
                    }
                    else
                    {
                        data = (CommonUserProfile.UserDisplay)await _orgService.Api.User[DisplayUser.UserId].ActivateAsync();
                        data.UserId = DisplayUser.UserId;
                    }
                    break;
                case ProfileContentType.Login:
                    if (isActivate)
                    {
                        
                       data= (CommonUserProfile.UserDisplay)await AlsalioPortalService.Api.Core.Login[DisplayUser.LoginId].DeActivateAsync();
                    }
                    else
                    {
                        data = (CommonUserProfile.UserDisplay)await AlsalioPortalService.Api.Core.Login[DisplayUser.LoginId].ActivateAsync();
                    }
                    break;
                default:
                    break;
            }

            SetModelFromData(data);

            _isLoading = false;
            StateHasChanged();
        }
        catch (Exception)
        {
            _statusChangeError = true;
            _isLoading = false;
            StateHasChanged();
        }
    }

   

    private void SetActiveStatus()
    {
        // A null DisplayUser, and any status other than Active or Locked, falls to the default and
        // turns the switch off.
        switch (DisplayUser?.LoginStatus)
        {
            case LoginStatus.Active:
            case LoginStatus.Locked:
                ActiveSwitch = true;
                break;
            default: 
                ActiveSwitch = false;
                break;
        }
    }

    private void SetModelFromData(CommonUserProfile.UserDisplay data)
    {
        DisplayUser = data;
        // Overwrites whatever LoginUserName the API returned with the signed-in principal's name,
        // or with an empty string if no name is available.
        DisplayUser.LoginUserName = _orgService?.ClaimsPrincipal?.Name() ?? string.Empty;
        if (ContentType != ProfileContentType.MyProfile)
        {
            if (GetUserList.HasDelegate) GetUserList.InvokeAsync(DisplayUser);
        }

        StateHasChanged();
    }
}
