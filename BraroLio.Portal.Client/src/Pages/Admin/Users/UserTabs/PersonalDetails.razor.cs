/*
 * Shows an admin's personal-details form for one user and saves edits through the portal service.
 * On initialization it builds a parameter bundle that holds services and this page's save and
 * activation callbacks. That bundle goes to a profile component, which is rendered inside a form
 * gated by a permission check. Saving takes one of two endpoints depending on whether the viewed
 * user is the logged-in user. Each result refreshes the bound view model, re-renders, and reports
 * through snackbar messages.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Components.UI.Profile;
using BraroLio.Portal.Client.Components.UI.AlsalioForm;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Users.UserTabs;


[Authorize]
public class PersonalDetails : MenuPageComponentBase
{
    [Inject]
    public PortalClipboardService ClipboardService { get; set; }

    [Inject]
    public ISnackbar? SnackBar { get; set; }
    [Parameter]
    public ProfileContentType Type { get; set; }

    [Parameter]
    public UserViewModel UserDataViewModel { get; set; } = new();

    [Parameter]
    public PortalProfileDetailParameters PortalDetailParametersFromParent { get; set; } = new();

    /// <summary>
    /// Handed to the child profile component as its ProfileDetailParameters. It stays null until
    /// OnInitialized runs.
    /// </summary>
    private PortalProfileDetailParameters? _portalDetailParameters { get; set; }



    protected override void OnInitialized()
    {
        // Built once. GetProfileInfo is copied from the parent's parameters at this moment, and
        // becomes null if those parameters are null.
        _portalDetailParameters = new PortalProfileDetailParameters()
        {
            ClipboardService = ClipboardService,
            AppNotifier = AppNotifier,
            NavManager = NavManager,
            BaseUri = NavManager.BaseUri,
            UpdateProfileInfo = SavePersonalDetails,
            ActivateUser = SetLoginStatus,
            GetProfileInfo = PortalDetailParametersFromParent?.GetProfileInfo
        };
    }

    public async Task SavePersonalDetails()
    {
        try
        {
            // Matching login ids means the admin is editing their own profile. That path sends
            // user name and identifier, while the other path sends picture URL and active flag
            // instead.
            if (UserDataViewModel.LoginId == LoginData.LoginId)
            {
                LoginUpdateDto loginUpdateDto = new LoginUpdateDto()
                {
                    UserName = UserDataViewModel.Name,
                    GivenName = UserDataViewModel.FirstName,
                    FamilyName = UserDataViewModel.LastName,
                    Mobile = UserDataViewModel.Mobile == "" ? null : UserDataViewModel.Mobile,
                    UserIdentifier = UserDataViewModel.UserIdentifier,
                };
                var meData = await PortalService!.Me.UpdateMeAsync(loginUpdateDto);
                // The self path refreshes the existing view model object in place, while the other
                // path at 83 replaces the reference with a new one.
                meData.UpdateUserViewModel(UserDataViewModel);
            }
            else
            {
                UserUpdateDto updateUser = new UserUpdateDto()
                {
                    GivenName = UserDataViewModel.FirstName,
                    FamilyName = UserDataViewModel.LastName,
                    Mobile = UserDataViewModel.Mobile == "" ? null : UserDataViewModel.Mobile,
                    PictureUrl = UserDataViewModel.PictureUrl,
                    IsActive = UserDataViewModel.IsActive,
                };
                var updatedUser = await PortalService.Org[UserDataViewModel.OrgCode].User[UserDataViewModel.UserId].UpdateAsync(updateUser);
                UserDataViewModel = updatedUser.ToUserViewModel();
            }
            // Re-render first so the updated data is shown along with the success message.
            StateHasChanged();
            OnUpdateUserSuccess();
        }
        catch (Exception ex)
        {
            // Any failure from either endpoint ends here and only its message is shown. Nothing is
            // rethrown.
            OnSaveUserFailed(ex.Message);
        }
    }




    public async Task SetLoginStatus(bool isActivate)
    {
        // Without a portal service the call returns silently with no message.
        if (PortalService == null)
            return;
        try
        {
            // A user may not activate or deactivate their own login. The request is refused before
            // any call is made.
            if (UserDataViewModel.LoginId == LoginData.LoginId)
            {
                SnackBar?.ShowSnackBar("Cannot change the user status of your own profile", Severity.Error);
                return;
            }
            // isActivate is passed straight through. For example, false asks the server to
            // deactivate the user, and the returned user replaces the view model.
            var updatedUser = await PortalService.Org[UserDataViewModel.OrgCode].User[UserDataViewModel.UserId].UpdateActiveStatusAsync(isActivate);
            UserDataViewModel = updatedUser.ToUserViewModel();
            StateHasChanged();
            SnackBar?.ShowSnackBarSuccess($"User status updated successfully");
        }
        catch (Exception ex)
        {
            SnackBar?.ShowSnackBarError(ex.Message);
        }
    }

    private void OnSaveUserFailed(string message)
    {
        SnackBar?.ShowSnackBarError($"{message}");
    }

    private void OnUpdateUserSuccess()
    {
        SnackBar?.ShowSnackBarSuccess($"User has been updated successfully");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The secure component checks Read permission on "/org/user" and wraps the form, which in
        // turn wraps the profile details.
        builder.OpenComponent<AlsalioSecureComponent>(0);
        builder.AddComponentParameter(1, "Resource", "/org/user");
        builder.AddComponentParameter(2, "Permission", Permission.Read);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(secureBuilder =>
        {
            secureBuilder.OpenComponent<AlsalioForm>(4);
            secureBuilder.AddAttribute(5, "AlsalioFromComponent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<AlsalioProfilePersonalDetails>(6);
                formBuilder.AddComponentParameter(7, "User", UserDataViewModel);
                formBuilder.AddComponentParameter(8, "Type", Type);
                // Through this bundle, the child's save and activate actions call back into
                // SavePersonalDetails and SetLoginStatus.
                formBuilder.AddComponentParameter(9, "ProfileDetailParameters", _portalDetailParameters);
                formBuilder.CloseComponent();
            }));
            secureBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
