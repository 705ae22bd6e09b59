/*
 * Shows a user's organisation memberships as a profile tab. On initialisation it packs injected
 * services and its own handlers into a PortalProfileDetailParameters object, which BuildRenderTree
 * hands to AlsalioProfileOrgDetails on every render. If no org list was passed in, it asks the
 * parent to load one. Role changes come back from the child through UpdateUserRole, which updates
 * one org membership on the server and then refetches the profile through the parent's callback.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Model.Interface.LoginDataDto;
using BraroLio.Portal.Client.ViewModel.Org;

namespace BraroLio.Portal.Client.Components.UI.Profile.ProfileTabs;

/// <summary>
/// Profile tab for a user's organisation memberships; renders AlsalioProfileOrgDetails inside a
/// AlsalioForm and supplies the role-change callback.
/// </summary>
[Authorize]
public class Organisations : MenuPageComponentBase
{
    [Inject]
    public PortalClipboardService ClipboardService { get; set; } = null!;

    [Inject]
    public ISnackbar SnackBar { get; set; } = null!;

    [Parameter]
    public ProfileContentType Type { get; set; }

    [Parameter]
    public UserViewModel UserData { get; set; } = new();

    [Parameter]
    public List<LoginOrgUser>? OrgList { get; set; }

    [Parameter]
    public List<PortalGroupViewModel>? GroupList { get; set; }

    /// <summary>
    /// Carries callbacks from the parent: SetProfileOrgList is used when no organisations were
    /// passed in, and GetProfileInfo refetches the profile after a role change. Either may be null,
    /// and each use checks before calling.
    /// </summary>
    [Parameter]
    public PortalProfileDetailParameters PortalDetailParametersFromParent { get; set; } = new();

    /// <summary>
    /// Built in OnInitialized and passed unchanged to the child on every render; it is null before
    /// OnInitialized runs.
    /// </summary>
    private PortalProfileDetailParameters PortalDetailParameters { get; set; } = null!;

    /// <summary>
    /// Builds the detail parameters; the org list load runs in OnInitializedAsync, which the
    /// framework awaits, so exceptions from it are observed by the caller.
    /// </summary>
    protected override void OnInitialized()
    {
        PortalDetailParameters = new PortalProfileDetailParameters
        {
            ClipboardService = ClipboardService,
            AppNotifier = AppNotifier,
            NavManager = NavManager,
            BaseUri = NavManager.BaseUri,
            CreateOrDeleteUser = CreateOrDeleteUser,
            UpdateUserRole = UpdateUserRole
        };
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Runs only when no OrgList was supplied and the parent gave a loader. The call returns no
        // list, so any result can reach this tab only through its parameters.
        if (OrgList == null && PortalDetailParametersFromParent != null &&
            PortalDetailParametersFromParent.SetProfileOrgList != null)
        {
            await PortalDetailParametersFromParent.SetProfileOrgList();
        }
    }

    public Task CreateOrDeleteUser(bool isActive, UserViewModel userToCreate)
    {
        throw new Exception("NEEDS TO BE REDONE");
    }

    public async Task UpdateUserRole(UserRole role, LoginOrgUser org)
    {
        var userId = org.UserId;
        var orgCode = org.OrgCode;

        var updateUser = new UserUpdateDto();

        // Maps the chosen role onto two flags that are never both set: Administrator sets only
        // IsAdmin, Owner sets only IsOwner, and User clears both. Any other role leaves both flags
        // as the new DTO holds them.
        switch (role)
        {
            case UserRole.Administrator:
                updateUser.IsAdmin = true;
                updateUser.IsOwner = false;
                break;
            case UserRole.Owner:
                updateUser.IsOwner = true;
                updateUser.IsAdmin = false;
                break;
            case UserRole.User:
                updateUser.IsOwner = false;
                updateUser.IsAdmin = false;
                break;
        }

        try
        {
            // The membership is addressed by the org code and user id taken from the org entry,
            // not from UserData.
            await PortalService.Org[orgCode].User[userId].UpdateAsync(updateUser);

            if (PortalDetailParametersFromParent != null && PortalDetailParametersFromParent.GetProfileInfo != null)
            {
                // Replaces UserData with the refetched profile, so the next render passes the
                // refreshed user to the child.
                UserData = await PortalDetailParametersFromParent.GetProfileInfo();
            }
        }
        catch (Exception ex)
        {
            // A failure in either the update or the refetch is shown as its message in a snackbar
            // and is not rethrown.
            SnackBar.ShowSnackBar(ex.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioForm.AlsalioForm>(0);
        // The child goes in through the form's AlsalioFromComponent parameter. Sequence numbers
        // are fixed literals so that Blazor can diff the tree between renders.
        builder.AddAttribute(1, "AlsalioFromComponent", (RenderFragment)(formBuilder =>
        {
            formBuilder.OpenComponent<AlsalioProfileOrgDetails>(2);
            formBuilder.AddComponentParameter(3, "User", UserData);
            formBuilder.AddComponentParameter(4, "Type", Type);
            formBuilder.AddComponentParameter(5, "OrgList", OrgList);
            formBuilder.AddComponentParameter(6, "GroupList", GroupList);
            formBuilder.AddComponentParameter(7, "ProfileDetailParameters", PortalDetailParameters);
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
