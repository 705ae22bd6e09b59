/*
 * Shows a user's organisations and groups through AlsalioProfileOrgDetails, nested in an
 * AlsalioForm inside a read-permission check on "/org/user". OnInitializedAsync builds the
 * callback bundle that the child receives. It holds this component's own handlers for role and
 * membership changes, and it passes the parent's SetProfileOrgList and GetProfileInfo through
 * unchanged. The child therefore calls into this component, which calls the server and then asks
 * the parent to refresh. If no OrgList was supplied, the parent is asked once at start to load it.
 * UpdateUserRole and CreateOrRemoveMembership catch failures and show them in a snackbar.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Components.UI.Profile;
using BraroLio.Portal.Client.Components.UI.AlsalioForm;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Model.Interface.LoginDataDto;

namespace BraroLio.Portal.Client.Pages.Admin.Users.UserTabs;

/// <summary>
/// Only signed-in users reach this component. Read permission on "/org/user" is checked again by
/// AlsalioSecureComponent.
/// </summary>
[Authorize]
public class Organisations:MenuPageComponentBase
{
    #region Private Properties

    /// <summary>
    /// Handed to AlsalioProfileOrgDetails as its set of callbacks. It is set in OnInitialized, before
    /// the first render.
    /// </summary>
    private PortalProfileDetailParameters _portalDetailParameters { get; set; } = null!;

    #endregion
    #region Public Properties
    /// <summary>
    /// Passed on to the child through the callback bundle.
    /// </summary>
    [Inject] public PortalClipboardService ClipboardService { get; set; } = null!;
    /// <summary>
    /// Used by both change handlers to report success and errors.
    /// </summary>
    [Inject] public ISnackbar SnackBar { get; set; } = null!;

    [Parameter] public ProfileContentType Type { get; set; }

    [Parameter] public UserViewModel UserDataViewModel { get; set; } = new UserViewModel();
    /// <summary>
    /// The parent's bundle; only its SetProfileOrgList and GetProfileInfo are used here, and each
    /// is checked for null before it is called.
    /// </summary>
    [Parameter] public PortalProfileDetailParameters PortalDetailParametersFromParent { get; set; } = new PortalProfileDetailParameters();

    /// <summary>
    /// Null means the list has not been loaded; see OnInitializedAsync.
    /// </summary>
    [Parameter] public List<LoginOrgUser>? OrgList { get; set; }
    [Parameter] public List<PortalGroupViewModel>? GroupList { get; set; }

    #endregion


    #region Lifecycle

    protected override async Task OnInitializedAsync()
    {
        // BaseUri is read once here, at initialisation.
        _portalDetailParameters = new PortalProfileDetailParameters
        {
            ClipboardService = ClipboardService,
            AppNotifier = AppNotifier, 
            NavManager = NavManager,
            BaseUri = NavManager.BaseUri,
            CreateOrDeleteUser = CreateOrDeleteUser,
            UpdateUserRole = UpdateUserRole,
            CreateOrRemoveMembership = CreateOrRemoveMembership,
            SetProfileOrgList = PortalDetailParametersFromParent?.SetProfileOrgList,
            GetProfileInfo = PortalDetailParametersFromParent?.GetProfileInfo
        };

        // This component never assigns OrgList itself, so a list the parent loads reaches it only
        // through the parameter.
        if (OrgList == null)
        {
            if (PortalDetailParametersFromParent?.SetProfileOrgList != null) await PortalDetailParametersFromParent.SetProfileOrgList.Invoke(); 
        }
        await base.OnInitializedAsync();
    }

    #endregion
    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecureComponent>(0);
        builder.AddComponentParameter(1, "Resource", "/org/user");
        builder.AddComponentParameter(2, "Permission", Permission.Read);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(secureBuilder =>
        {
            secureBuilder.OpenComponent<AlsalioForm>(4);
            // The parameter name is matched as a string at runtime, so it must match AlsalioForm's
            // parameter name exactly.
            secureBuilder.AddAttribute(5, "AlsalioFromComponent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<AlsalioProfileOrgDetails>(6);
                formBuilder.AddComponentParameter(7, "OrgCode", OrgCode);
                formBuilder.AddComponentParameter(8, "User", UserDataViewModel);
                formBuilder.AddComponentParameter(9, "Type", Type);
                formBuilder.AddComponentParameter(10, "OrgList", OrgList);
                formBuilder.AddComponentParameter(11, "GroupList", GroupList);
                // The child gets this component's bundle, not the parent's, so its role and
                // membership actions go through the handlers below.
                formBuilder.AddComponentParameter(12, "ProfileDetailParameters", _portalDetailParameters);
                formBuilder.CloseComponent();
            }));
            secureBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion
    #region Public Methods

    public Task CreateOrDeleteUser(bool isActive, UserViewModel userToCreate)
    {
        throw new Exception("NEEDS TO BE REDONE");
    }

    /// <summary>
    /// Keeps IsActive from the org entry and maps the role to two flags. For example, Owner sends
    /// IsOwner true and IsAdmin false. Any other role value leaves both flags as the DTO
    /// initialises them.
    /// </summary>
    public async Task UpdateUserRole(UserRole role, LoginOrgUser org)
    {
        var userId = org.UserId;
        var orgCode = org.OrgCode;
        var userToUpdate = new UserUpdateDto
        {
            IsActive = org.IsActive
        };
        switch (role)
        {
            case UserRole.Admin:
                userToUpdate.IsAdmin = true;
                userToUpdate.IsOwner = false;
                break;

            case UserRole.Owner:
                userToUpdate.IsOwner = true;
                userToUpdate.IsAdmin = false;
                break;

            case UserRole.Member:
                userToUpdate.IsOwner = false;
                userToUpdate.IsAdmin = false;
                break;
        }
        try
        {
            await PortalService!.Org[orgCode].User[userId].UpdateAsync(userToUpdate);
            if (PortalDetailParametersFromParent != null)
            { 
                if (PortalDetailParametersFromParent.GetProfileInfo != null)
                {
                    // After a successful update, the profile is reloaded from the parent and
                    // replaces the local user.
                    UserDataViewModel = await PortalDetailParametersFromParent.GetProfileInfo.Invoke();
                }
            }
        }
        catch (Exception e)
        {
            // The exception's own message is shown, and nothing is rethrown.
            SnackBar.ShowSnackBar( e.Message, Severity.Error);
        }
    }

    /// <summary>
    /// A true isActive creates a membership in the group and false deletes the user's existing one,
    /// then the parent reloads the org list.
    /// </summary>
    public async Task CreateOrRemoveMembership(bool isActive, PortalGroupViewModel groupToUpdate)
    {
        try
        {
            if (isActive)
            {
                // A MembershipId of null or 0 both mean no membership. For example, MembershipId 5
                // with isActive true shows an error and returns without refreshing.
                if (groupToUpdate is { MembershipId: not null, MembershipId: not 0 })
                {
                    SnackBar.ShowSnackBar("Membership already exists" , Severity.Error);
                    return;
                }
                await PortalService!.Org[groupToUpdate.OrgCode].Membership.CreateAsync(new MembershipUpdateDto
                {
                    GroupId = groupToUpdate.GroupId,
                    UserId = groupToUpdate.UserId
                });
            }
            else
            {
                // Removing when MembershipId is null or 0 calls no delete, but the refresh and
                // success message below still run.
                if (groupToUpdate.MembershipId is not (null or 0))
                {
                    var user = PortalService!.Org[groupToUpdate.OrgCode].User;
                    // Exceptions thrown here are caught below and replaced by the generic message.
                    if (groupToUpdate.UserId == null) throw new Exception("Invalid User");

                    var membership = user[groupToUpdate.UserId.Value].Memberships;
                    if (groupToUpdate.MembershipId == null) throw new Exception("Invalid Membership");

                    await membership[groupToUpdate.MembershipId.Value].DeleteAsync();
                }
            }
            // Runs after either branch so the parent's org list reflects the change.
            if (PortalDetailParametersFromParent != null)
            { 
                if (PortalDetailParametersFromParent.SetProfileOrgList != null)
                {
                    await PortalDetailParametersFromParent.SetProfileOrgList.Invoke();
                }
            }
            // The same success text is shown for both adding and removing.
            SnackBar?.ShowSnackBarSuccess("Assign to the group successfully.");
        }
        catch (Exception)
        {
            // The exception's details are dropped and only a generic message is shown.
            SnackBar?.ShowSnackBar( "Something happened in the system. Please contact to the administrator.", Severity.Error);
        }
    }

    #endregion
}
