/*
 * Drives a profile dialog in three modes chosen by Type: an org user, a login across orgs, or the
 * signed-in login's own profile. OnInitializedAsync bundles the component's action methods into a
 * PortalProfileDetailParameters that child content calls back through. Loading runs
 * LoadProfileAsync, then SetProfileOrgList, then ResetProfilePortalGroupsAsync, then
 * GetExistingUserPortalGroups and SetProfilePortalGroups for each org, rebuilding ModifiedOrgList
 * and ModifiedGroupList on every pass. Status, membership and role changes reload through that
 * path afterwards, while personal-detail saves take the record the API returns.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Model.Interface.LoginDataDto;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Components.UI.Profile
{
    /// <summary>
    /// The fields below are the state that every load pass rebuilds: OrgList and SelectedOrgs feed
    /// ModifiedOrgList, and GroupList plus the memberships fetched for each org feed
    /// ModifiedGroupList.
    /// </summary>
    public class ProfileComponentBaseDELETE : MenuPageComponentBase
    {
        /// <summary>
        /// Blazor leaves a cascading parameter null when nothing supplies it, which is why Cancel
        /// uses a null-conditional call.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        [Inject] public ISnackbar SnackBar { get; set; }
        [Inject] public PortalClipboardService ClipboardService { get; set; }

        [Parameter] public ProfileContentType Type { get; set; }

        /// <summary>
        /// Starts as an empty instance so MapLogin and rendering have an object before any load,
        /// though a parent can still pass null.
        /// </summary>
        [Parameter] public UserDataDto User { get; set; } = new UserDataDto();

        [Parameter] public LoginDataDto Login { get; set; } = new LoginDataDto();

        /// <summary>
        /// default! on an int is just 0, so an id that was never passed makes the API calls address
        /// id 0.
        /// </summary>
        [Parameter] public int UserId { get; set; } = default!;
        [Parameter] public int LoginId { get; set; } = default!;
        /// <summary>
        /// The signed-in login's orgs, narrowed to AppNotifier.CurrentOrgCode when Type is User.
        /// </summary>
        private List<LoginOrgUser> OrgList { get; set; }

        /// <summary>
        /// The orgs the profile subject belongs to, matched against OrgList by OrgId to decide
        /// IsSelectedOrg.
        /// </summary>
        private List<LoginOrgUser> SelectedOrgs { get; set; }

        protected List<LoginOrgUser> ModifiedOrgList { get; set; }

        /// <summary>
        /// Every group the signed-in login can assign, across orgs; SetProfilePortalGroups filters
        /// it by OrgId.
        /// </summary>
        private List<PortalGroupViewModel> GroupList { get; set; }

        protected List<PortalGroupViewModel> ModifiedGroupList { get; set; }
        
        protected bool IsLoading { get; set; }
        
        protected bool HasError { get; set; }
        /// <summary>
        /// Holds this instance's methods as callbacks, so children act on this component's Type,
        /// UserId and LoginId.
        /// </summary>
        protected PortalProfileDetailParameters _portalDetailParameters { get; set; }
        

        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            // MyProfile with a supplied Login renders at once from that Login without any fetch;
            // for other types IsLoading stays true after this method.
            if (Type == ProfileContentType.MyProfile && Login != null)
            {
                User = MapLogin(Login);
                IsLoading = false;
                StateHasChanged();
            }
            _portalDetailParameters = new PortalProfileDetailParameters
            {
                CloseDialog = Cancel,
                ActivateUser = SetLoginStatus,
                CreateOrRemoveMembership = CreateOrRemoveMembership,
                UpdateUserRole = UpdateUserRole,
                ShowSnackBar = ShowSnackBar,
                ClipboardService = ClipboardService,
                AppNotifier = AppNotifier,
                NavManager = NavManager,
                BaseUri = NavManager.BaseUri
            };
            await base.OnInitializedAsync();
        }

        public void Cancel()
        {
            MudDialog?.Cancel();
        }

        /// <summary>
        /// User mode acts on the org-scoped user UserId, and Login mode acts on the core login
        /// LoginId. Any other Type, MyProfile included, only shows the message and calls nothing.
        /// With no PortalService it returns before touching IsLoading.
        /// </summary>
        public async Task SetLoginStatus(bool isActivate)
        {
            if (PortalService == null) return;
            IsLoading = true;
            try
            {
                if (Type == ProfileContentType.User)
                {
                    if (isActivate)
                        await PortalService.Org[OrgCode].User[UserId].ActivateAsync();
                    else
                        await PortalService.Org[OrgCode].User[UserId].DeActivateAsync();
                }
                else if (Type == ProfileContentType.Login)
                {
                    // Refuses to change the signed-in login's own status; the reload below still
                    // runs.
                    if (LoginId == LoginData.LoginId)
                    {
                        ShowSnackBar("Cannot change the user status of your own profile",
                            Severity.Error, "mud-snackbar-location-top-center");
                    }
                    else if (isActivate)
                        await PortalService.Core.Login[LoginId].ActivateAsync();
                    else
                        await PortalService.Core.Login[LoginId].DeActivateAsync();
                }
                else
                {
                    ShowSnackBar("Cannot change the user status of your own profile",
                        Severity.Error, "mud-snackbar-location-top-center");
                }

                // Reloads whatever happened above, so the shown status comes from the server and
                // not from the requested value.
                await LoadProfileAsync(Type);
            }
            catch (Exception ex)
            {
                ShowSnackBar(ex.Message, Severity.Error,
                    "mud-snackbar-location-top-center");
            }

            IsLoading = false;
        }

        /// <summary>
        /// In User mode the edit goes through the Me endpoint when the edited user's LoginId equals
        /// the signed-in LoginId. In Login and MyProfile mode it goes through Me for MyProfile or
        /// for that same match, and through Core.Login[LoginId] otherwise. For example, editing
        /// login 42 while signed in as 42 calls UpdateMeAsync. Errors from UpdateUser and
        /// UpdateLogin surface in this method's catch.
        /// </summary>
        public async Task SavePersonalDetails(UserDataDto updateUser)
        {
            IsLoading = true;
            try
            {
                switch (Type)
                {
                    case ProfileContentType.User:
                    {
                        await UpdateUser(updateUser, updateUser.LoginId == LoginData.LoginId);
                        break;
                    }
                    case ProfileContentType.Login:
                    case ProfileContentType.MyProfile:
                    {
                        // MapLoginDataDto does not copy EmailVerified, MobileVerified or
                        // PictureUrl, so those are left unset on the LoginDataDto passed to
                        // ApplyTo.
                        var updatedLogin = MapLoginDataDto(updateUser);
                        var loginUpdateDto = new LoginUpdateDto();
                        loginUpdateDto.ApplyTo(updatedLogin);
                        await UpdateLogin(loginUpdateDto, Type == ProfileContentType.MyProfile ||
                                                          updateUser.LoginId == LoginData.LoginId);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowSnackBar(ex.Message, Severity.Error,
                    "mud-snackbar-location-top-center");
            }

            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Type is assigned before the PortalService check, so the mode switches even when no load
        /// follows, and an early return here leaves IsLoading true.
        /// </summary>
        public async Task LoadProfileAsync(ProfileContentType type)
        {
            IsLoading = true;
            Type = type;
            if (PortalService == null) return;
            try
            {
                switch (type)
                {
                    case ProfileContentType.User:
                        User = await PortalService.Org[OrgCode].User[UserId].DataAsync();
                        break;
                    case ProfileContentType.Login:
                        Login = await PortalService.Core.Login[LoginId].DataAsync();
                        User = MapLogin(Login);
                        break;
                    case ProfileContentType.MyProfile:
                        // MyProfile reuses the cached LoginData without a fetch and leaves User
                        // unmapped.
                        Login = LoginData;
                        break;
                }

                // Runs for every mode; in User mode SetProfileOrgList builds its selection from
                // User and ignores this argument.
                await SetProfileOrgList(Login);
            }
            catch (Exception ex)
            {
                ShowSnackBar(ex.Message, Severity.Error,
                    "mud-snackbar-location-top-center");
            }

            IsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// The Me path updates only Login and leaves User as it was; a null updateUser there does
        /// nothing. The other path addresses the user by the UserId parameter, not by
        /// updateUser.UserId, and replaces User with the API result.
        /// </summary>
        public async Task UpdateUser(UserDataDto updateUser, bool IsMyProfile = false)
        {
            if (IsMyProfile)
            {
                if (updateUser != null)
                {
                    var updatedLogin = MapLoginDataDto(updateUser);
                    var loginUpdateDto = new LoginUpdateDto();
                    loginUpdateDto.ApplyTo(updatedLogin);
                    Login = await PortalService.Me.UpdateMeAsync(loginUpdateDto);
                }
            }
            else
            {
                var user = new UserUpdateDto();
                user.ApplyTo(updateUser);
                User = await PortalService.Org[OrgCode].User[UserId].UpdateAsync(user);
            }
        }

        public async Task UpdateLogin(LoginUpdateDto loginToUpdate, bool IsMyProfile = false)
        {
            if (IsMyProfile) { Login = await PortalService.Me.UpdateMeAsync(loginToUpdate); }
            else { Login = await PortalService.Core.Login[LoginId].UpdateAsync(loginToUpdate); }
            // Maps into the existing User instance, so User fields that MapLogin does not copy,
            // such as OrgCode and the admin flags, keep their values.
            User = MapLogin(Login, User);
        }

        // ----- UTILITY METHODS -----

        public static UserDataDto MapLogin(LoginDataDto source, UserDataDto target = null)
        {
            // When a target is passed, that same instance is changed and returned, so callers
            // holding it see the new values.
            target = target ?? new UserDataDto();

            target.GivenName = source.GivenName;
            target.FamilyName = source.FamilyName;
            target.UserName = source.UserName;
            target.Name = source.Name;
            target.Email = source.Email;
            target.EmailVerified = source.EmailVerified;
            target.Mobile = source.Mobile;
            target.MobileVerified = source.MobileVerified;
            target.Locale = source.Locale;
            target.Language = source.Language;
            target.Status = source.Status;
            target.LastLogin = source.LastLogin;
            // UserId takes the LoginId, so a mapped user's UserId and LoginId are always equal.
            target.UserId = source.LoginId;
            target.PictureUrl = source.PictureUrl;
            target.UserIdentifier = source.UserIdentifier;
            target.LoginId = source.LoginId;
            target.ImageData = source.ImageData;

            return target;
        }

        /// <summary>
        /// Copies fewer fields than MapLogin: EmailVerified, MobileVerified, PictureUrl and the
        /// user id are not carried over.
        /// </summary>
        public static LoginDataDto MapLoginDataDto(UserDataDto source, LoginDataDto target = null)
        {
            target = target ?? new LoginDataDto();

            target.GivenName = source.GivenName;
            target.FamilyName = source.FamilyName;
            target.UserName = source.UserName;
            target.Name = source.Name;
            target.Email = source.Email;
            target.Mobile = source.Mobile;
            target.Locale = source.Locale;
            target.Language = source.Language;
            target.Status = source.Status;
            target.LastLogin = source.LastLogin;
            target.UserIdentifier = source.UserIdentifier;
            target.LoginId = source.LoginId;
            target.ImageData = source.ImageData;

            return target;
        }

        /// <summary>
        /// Both lists are reset first, so any early return leaves GroupList and ModifiedGroupList
        /// empty rather than stale.
        /// </summary>
        public async Task ResetProfilePortalGroupsAsync(List<string> orgCodes = null, bool force = false)
        {
            ModifiedGroupList = new List<PortalGroupViewModel>();
            GroupList = new List<PortalGroupViewModel>();
            try
            {
                if (AppNotifier == null)
                {
                    Console.WriteLine("AppNotifier is null");
                    return;
                }
                // A null Orgs list throws at the Count check and is reported through the outer
                // catch.
                var myOrgs = LoginData.Orgs;
                if (myOrgs.Count > 0)
                {
                    if (Type == ProfileContentType.User)
                        myOrgs = myOrgs?.Where(org => org.OrgCode == AppNotifier?.CurrentOrgCode).ToList();
                    if (orgCodes != null && orgCodes .Count > 0)
                    {
                        // When orgCodes is given, only those orgs are kept, and an empty result
                        // becomes null, which skips the fetch below.
                        myOrgs = myOrgs is { Count: > 0 } ? myOrgs.Where(org => orgCodes.Contains(org.OrgCode)).ToList() : null;
                    }

                    // The fetch runs when myOrgs is non-empty and at least one holds: force is
                    // true, MyPermissionGroups is empty, or orgCodes is non-empty. For example,
                    // with force false, five cached groups and no orgCodes, nothing is fetched and
                    // the cached groups are reused.
                    if (!(myOrgs == null || myOrgs.Count <= 0 || force == false && (AppNotifier?.MyPermissionGroups.Count != 0 && (orgCodes == null || orgCodes.Count <= 0))))
                    {
                        List<GroupItemDto> myGroups = new();
                        foreach (var org in myOrgs)
                        {
                            try
                            {
                                // This return leaves the whole method, skipping UpdateMyGroups and
                                // the GroupList assignment, so GroupList stays empty.
                                if (AuthenticationState?.User == null) return;
                                // The admin check uses the service for AlsalioPortalService.OrgCode,
                                // not the org being iterated, so one admin flag decides the
                                // listing call for every org in the loop.
                                var orgService = await AlsalioPortalService.OrgAsync(AuthenticationState.User, AlsalioPortalService.OrgCode, false);
                                // An admin or system admin gets every group in the org, up to
                                // Options.MaxPageSize; anyone else gets only their own groups.
                                var groups = orgService.UserDataDto.IsAdmin || orgService.UserDataDto.IsSystemAdmin ? 
                                    await PortalService.Org[org.OrgCode].Group.ListAsync(  new GroupQueryDto { PageSize = Options.MaxPageSize }) : 
                                    await PortalService.Org[org.OrgCode].Me.Groups.ListAsync();
                                if (groups.Items.Count > 0)
                                    myGroups.AddRange(groups.Items);
                            }
                            catch (Exception e)
                            {
                                // A failure for one org is reported and the loop continues with
                                // the next, so the groups that did load are still passed on.
                                ShowSnackBar(e.Message, Severity.Error,
                                    "mud-snackbar-location-top-center");
                            }
                        }
                        AppNotifier?.UpdateMyGroups(myGroups);
                    }
                }

                // GroupList is read from AppNotifier.MyPermissionGroups and not from myGroups, so
                // it reflects whatever AppNotifier holds after UpdateMyGroups, including when no
                // fetch ran.
                GroupList = AppNotifier?.MyPermissionGroups.Select(gr => new PortalGroupViewModel
                    {
                        GroupId = gr.GroupId,
                        GroupName = gr.GroupName,
                        OrgCode = gr.OrgCode,
                        OrgId = gr.OrgId
                    })
                    .ToList();
            }
            catch (Exception e)
            {
                ShowSnackBar(e.Message, Severity.Error,
                    "mud-snackbar-location-top-center");
            }
        }

        /// <summary>
        /// Appends one entry per GroupList group in orgId to ModifiedGroupList without clearing it;
        /// only ResetProfilePortalGroupsAsync clears that list. For example, if group 7 appears in
        /// SelectedGroupList with UserId 15 and MembershipId 90, its entry is selected, carries
        /// MembershipId 90 and has UserId 15. Group 8, not in the list, is unselected with no
        /// MembershipId.
        /// </summary>
        public void SetProfilePortalGroups(List<PortalGroupViewModel> SelectedGroupList, int userId, int orgId)
        {
            foreach (var group in GroupList.Where(o => o.OrgId == orgId).ToList())
            {
                var modifiedGroup = new PortalGroupViewModel
                {
                    OrgId = group.OrgId,
                    GroupId = group.GroupId,
                    GroupName = group.GroupName,
                    OrgCode = group.OrgCode,
                    UserId = userId
                };
                var existingGroup =
                    SelectedGroupList == null
                        ? null
                        : SelectedGroupList.FirstOrDefault(gr => gr.GroupId == group.GroupId);
                // A matching membership with a null or zero UserId counts as not selected.
                if (existingGroup?.UserId is not null and not 0)
                {
                    modifiedGroup.UserId = existingGroup.UserId ?? 0;
                    modifiedGroup.IsSelectedGroup = true;
                    modifiedGroup.MembershipId = existingGroup.MembershipId;
                }
                else
                {
                    modifiedGroup.IsSelectedGroup = false;
                }

                ModifiedGroupList.Add(modifiedGroup);
            }
        }

        /// <summary>
        /// In User mode only the current org is listed, and the selection is the single org
        /// membership described by User; UserId is also overwritten from User. In other modes the
        /// selection is login.Orgs, and a null login keeps the previous SelectedOrgs.
        /// </summary>
        public async Task SetProfileOrgList(LoginDataDto? login = null)
        {
            OrgList = LoginData.Orgs;
            ModifiedOrgList = new List<LoginOrgUser>();
            if (Type == ProfileContentType.User)
            {
                OrgList = OrgList?.Where(org => org.OrgCode == AppNotifier?.CurrentOrgCode).ToList();
                SelectedOrgs = new List<LoginOrgUser>
                {
                    new() { OrgCode = User.OrgCode, OrgId = User.OrgId, UserId = User.UserId, IsAdmin = User.IsAdmin, IsOwner = User.IsOwner }
                };
                UserId = User.UserId;
            }
            else if (login != null)
            {
                SelectedOrgs = login.Orgs;
            }

            // Must run before the loop, since SetProfilePortalGroups reads GroupList and appends
            // to the ModifiedGroupList this call resets.
            await ResetProfilePortalGroupsAsync(null, false);
            foreach (var org in OrgList)
            {
                var profileOrg = new LoginOrgUser
                {
                    OrgCode = org.OrgCode, OrgId = org.OrgId
                };
                if (SelectedOrgs != null && SelectedOrgs.Count > 0)
                {
                    var user = SelectedOrgs.FirstOrDefault(or => or.OrgId == org.OrgId);
                    // A UserId of 0 on the matched org entry is treated as not a member.
                    if (user.UserId != 0)
                    {
                        profileOrg.UserId = user.UserId;
                        profileOrg.IsSelectedOrg = true;
                        profileOrg.IsAdmin = user.IsAdmin;
                        profileOrg.IsOwner = user.IsOwner;
                    }
                    else
                    {
                        profileOrg.IsSelectedOrg = false;
                    }
                }
                else
                {
                    profileOrg.IsSelectedOrg = false;
                }

                ModifiedOrgList.Add(profileOrg);
                // Memberships are fetched even for unselected orgs, where profileOrg.UserId is
                // still 0.
                var listedGroup = await GetExistingUserPortalGroups(profileOrg.UserId, profileOrg.OrgCode);
                SetProfilePortalGroups(listedGroup, profileOrg.UserId, org.OrgId);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Turns the user's memberships in one org into selected group entries. It returns an empty
        /// list both when there are none and when the call fails, so callers cannot tell the two
        /// apart except by the snackbar.
        /// </summary>
        public async Task<List<PortalGroupViewModel>> GetExistingUserPortalGroups(int userId, string orgCode)
        {
            try
            {
                var result =
                    await PortalService.Org[orgCode].User[userId].Memberships.ListAsync(
                        new MembershipQueryDto { PageSize = Options.MaxPageSize }
                    );
                if (result.Items is { Count: > 0 })
                    return result.Items
                        .Select(mem => new PortalGroupViewModel
                        {
                            GroupId = mem.GroupId,
                            MembershipId = mem.MembershipId,
                            GroupName = mem.GroupName,
                            IsSelectedGroup = true,
                            OrgCode = orgCode,
                            OrgId = mem.Group.OrgId,
                            UserId = userId
                        })
                        .ToList();
            }
            catch (Exception e)
            {
                ShowSnackBar(e.Message, Severity.Error, "mud-snackbar-location-top-center");
            }
            return new List<PortalGroupViewModel>();
        }

        /// <summary>
        /// Adding a group refuses when a non-zero MembershipId is already set, and returns without
        /// reloading. Removing a group needs both UserId and MembershipId; a missing one throws
        /// inside the try and appears as a snackbar. Every other path reloads the org and group
        /// lists from Login.
        /// </summary>
        public async Task CreateOrRemoveMembership(bool isActive, PortalGroupViewModel groupToUpdate)
        {
            if (isActive)
            {
                if (groupToUpdate.MembershipId is not null and not 0)
                {
                    ShowSnackBar("Membership already exists",
                        Severity.Error, "mud-snackbar-location-top-center");
                    return;
                }

                try
                {
                    await PortalService.Org[groupToUpdate.OrgCode].Membership.CreateAsync(
                        new MembershipUpdateDto
                        {
                            GroupId = groupToUpdate.GroupId,
                            UserId = groupToUpdate.UserId
                        }
                    );
                }
                catch (Exception e)
                {
                    ShowSnackBar(e.Message, Severity.Error,
                        "mud-snackbar-location-top-center");
                }
            }
            else
            {
                if (groupToUpdate.MembershipId is not null and not 0)
                {
                    try
                    {
                        IMembership membership =
                            PortalService.Org[groupToUpdate.OrgCode].User[
                                    groupToUpdate.UserId ??
                                    throw new Exception("Invalid User")]
                                .Memberships;
                        await membership[groupToUpdate.MembershipId ??
                                         throw new Exception("Invalid Membership")].DeleteAsync();
                    }
                    catch (Exception e)
                    {
                        ShowSnackBar(e.Message, Severity.Error,
                            "mud-snackbar-location-top-center");
                    }
                }
                else
                {
                    ShowSnackBar("Membership id is null", Severity.Error,
                        "mud-snackbar-location-top-center");
                }
            }

            await SetProfileOrgList(Login);
        }

        /// <summary>
        /// Owner and OrgAdmin are sent as exclusive flags, and Read clears both. Any other role
        /// value sends the UserUpdateDto with its flags unset. The profile reloads only when the
        /// update succeeds.
        /// </summary>
        public async Task UpdateUserRole(Common.Enums.UserRole role, LoginDataDto.LoginOrgUser org)
        {
            var userId = org.UserId;
            var orgCode = org.OrgCode;
            var user = new UserUpdateDto();
            switch (role)
            {
                case Common.Enums.UserRole.OrgAdmin:
                    user.IsAdmin = true;
                    user.IsOwner = false;
                    break;
                case Common.Enums.UserRole.Owner:
                    user.IsOwner = true;
                    user.IsAdmin = false;
                    break;
                case Common.Enums.UserRole.Read:
                    user.IsOwner = false;
                    user.IsAdmin = false;
                    break;
            }

            try
            {
                await PortalService.Org[orgCode].User[userId].UpdateAsync(user);
                await LoadProfileAsync(Type);
            }
            catch (Exception ex)
            {
                ShowSnackBar(ex.Message, Severity.Error,
                    "mud-snackbar-location-top-center");
            }
        }
        /// <summary>
        /// HasError is set for every severity and is not reset anywhere in this class. Clear drops
        /// earlier snackbars so only the newest shows. PositionClass is written to the shared
        /// snackbar configuration, so later snackbars use that position as well.
        /// </summary>
        public void ShowSnackBar(string message, Severity type, string position = "mud-snackbar-location-top-center")
        {
            HasError = true;
            if (SnackBar != null)
            {
                SnackBar.Clear();
                SnackBar.Configuration.PositionClass = position;
                SnackBar.Add(message, type);
            }

            StateHasChanged();
        }
    }
}
