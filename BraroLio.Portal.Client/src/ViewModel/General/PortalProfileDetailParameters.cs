/*
 * Bundles the callbacks and services a profile detail view works through. The callbacks close the
 * dialog, load and update profile data, activate a user and load the org list. Others change a
 * user's role in an org, create or delete a user, and add or remove group membership. Snackbar
 * messages, clipboard, notifier and navigation come along too.
 */
using MudBlazor;
using NavigationManager = Microsoft.AspNetCore.Components.NavigationManager;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.General;

public class PortalProfileDetailParameters
{
    public Action CloseDialog { get; set; }

    public Func<Task> UpdateProfileInfo { get; set; }
    public Func<Task<UserViewModel>> GetProfileInfo { get; set; }
    /// <summary>
    /// This callback and the two create-or-remove callbacks take a bool flag that picks between the
    /// paired actions.
    /// </summary>
    public Func<bool,Task> ActivateUser { get; set; }
    public Func<Task> SetProfileOrgList { get; set; }
    public Func<UserRole, LoginDataDto.LoginOrgUser, Task> UpdateUserRole { get; set; }
    public Func<bool, UserViewModel, Task> CreateOrDeleteUser { get; set; }
    public Func<bool, PortalGroupViewModel, Task> CreateOrRemoveMembership { get; set; }

    public Action<string, Severity, string> ShowSnackBar { get; set; }
    public PortalClipboardService ClipboardService { get; set; }
    public AppNotifier AppNotifier { get; set; }
    public NavigationManager NavManager { get; set; }

    /// <summary>
    /// Starts as an empty string, not null.
    /// </summary>
    public string BaseUri { get; set; } = "";
}
