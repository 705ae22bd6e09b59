/*
 * Shows a user's personal details as a profile tab and handles two actions raised by the child
 * component: saving name and mobile changes, and activating or deactivating the login.
 * OnInitialized wires both methods into a PortalProfileDetailParameters object, which
 * BuildRenderTree passes down. Each action updates or replaces UserData from the server response
 * and re-renders. Failures are reported through the snackbar.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.UI.Profile.ProfileTabs;

/// <summary>
/// Profile tab for editing personal details and activating or deactivating the login; renders
/// AlsalioProfilePersonalDetails inside a AlsalioForm.
/// </summary>
[Authorize]
public class PersonalDetails : MenuPageComponentBase
{
    [Inject]
    public PortalClipboardService ClipboardService { get; set; } = null!;

    [Inject]
    public ISnackbar SnackBar { get; set; } = null!;

    [Parameter]
    public ProfileContentType Type { get; set; }

    [Parameter]
    public UserViewModel UserData { get; set; } = new();

    private PortalProfileDetailParameters PortalDetailParameters { get; set; } = null!;

    protected override void OnInitialized()
    {
        PortalDetailParameters = new PortalProfileDetailParameters
        {
            ClipboardService = ClipboardService,
            AppNotifier = AppNotifier,
            NavManager = NavManager,
            BaseUri = NavManager.BaseUri,
            UpdateProfileInfo = SavePersonalDetails,
            ActivateUser = SetLoginStatus
        };
    }

    public async Task SavePersonalDetails()
    {
        try
        {
            // Builds the update from the edited view model; an empty mobile is sent as null
            // instead of an empty string.
            var updateLogin = new LoginUpdateDto()
            {
                UserName = UserData.Name,
                GivenName = UserData.FirstName,
                FamilyName = UserData.LastName,
                Mobile = UserData.Mobile == "" ? null : UserData.Mobile,
                UserIdentifier = UserData.UserIdentifier
            };

            var login = await PortalService.Me.UpdateMeAsync(updateLogin);

            // Copies the login returned by the server back into the same UserData instance, then
            // re-renders so the child shows the saved values.
            login.UpdateUserViewModel(UserData);

            StateHasChanged();

            OnUpdateLoginSuccess();
        }
        catch (Exception)
        {
            // Any failure, whether from the call or from mapping the result, ends in the generic
            // failure message; the exception itself is dropped.
            OnSaveLoginFailed();
        }
    }

    public async Task SetLoginStatus(bool isActivate)
    {
        if (PortalService is null)
            return;

        try
        {
            // The profile's LoginId is compared with the signed-in LoginData. If they match, the
            // method only shows a snackbar and the status is left unchanged.
            if (UserData.LoginId == LoginData.LoginId)
            {
                SnackBar.ShowSnackBar("Cannot change the user status of your own profile");
                return;
            }

            if (isActivate)
            {
                // Unlike the save path, UserData is replaced by a new view model built from the
                // login the server returns, so the render shows the status the server reports.
                UserData = (await PortalService.Core.Login[UserData.LoginId].ActivateAsync()).ToUserViewModel();

                StateHasChanged();
            }
            else
            {
                UserData = (await PortalService.Core.Login[UserData.LoginId].DeActivateAsync()).ToUserViewModel();

                StateHasChanged();
            }
        }
        catch (Exception ex)
        {
            // Server errors appear as their message in a snackbar.
            SnackBar.ShowSnackBar(ex.Message);
        }
    }

    private void OnSaveLoginFailed()
    {
        SnackBar.ShowSnackBar("Save Failed");
    }

    private void OnUpdateLoginSuccess()
    {
        SnackBar.ShowSnackBar("Save Success", Severity.Success);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioForm.AlsalioForm>(0);
        builder.AddAttribute(1, "AlsalioFromComponent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<AlsalioProfilePersonalDetails>(2);
            formBuilder.AddComponentParameter(3, "User", UserData);
            formBuilder.AddComponentParameter(4, "Type", Type);
            formBuilder.AddComponentParameter(5, "ProfileDetailParameters", PortalDetailParameters);
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
