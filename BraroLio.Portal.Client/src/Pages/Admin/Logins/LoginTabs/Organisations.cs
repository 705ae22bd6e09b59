/*
 * Shows and changes a selected login's organisation roles and group memberships, reporting every
 * failure as a snackbar message instead of throwing. OnInitializedAsync bundles this component's
 * handlers and the parent's two callbacks into PortalDetailParameters. It also asks the parent to
 * load the organisation list when none was passed in. A role change updates the user in one
 * organisation through PortalService and then re-fetches the profile through the parent's
 * GetProfileInfo. A membership toggle creates or deletes a membership and then asks the parent to
 * reload the organisation list through SetProfileOrgList.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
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
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Logins.LoginTabs
{
    [Authorize]
    public partial class Organisations : MenuPageComponentBase
    {
        [Inject]
        public required PortalClipboardService ClipboardService { get; set; }

        [Inject]
        public required ISnackbar SnackBar { get; set; }

        /// <summary>
        /// The Data of the selected user
        /// </summary>
        [Parameter]
        public UserViewModel UserData { get; set; } = new UserViewModel();

        /// <summary>
        /// Callbacks from the parent page. Only GetProfileInfo and SetProfileOrgList are read here;
        /// both are forwarded into PortalDetailParameters and also called directly after changes.
        /// </summary>
        [Parameter]
        public PortalProfileDetailParameters PortalDetailParametersFromParent { get; set; }
            = new PortalProfileDetailParameters();

        /// <summary>
        /// The Type of content to be displayed (DETAIL or EDIT)
        /// </summary>
        [Parameter]
        public ProfileContentType Type { get; set; }

        /// <summary>
        /// Never assigned by this component. When it is null at initialisation, the parent's
        /// SetProfileOrgList is called to fill it.
        /// </summary>
        [Parameter]
        public List<LoginDataDto.LoginOrgUser>? OrgList { get; set; }

        [Parameter]
        public List<PortalGroupViewModel>? GroupList { get; set; }

        /// <summary>
        /// Contains all the parameters to the details (personal and organisation) page
        /// </summary>
        PortalProfileDetailParameters? PortalDetailParameters;

        protected override async Task OnInitializedAsync()
        {
      
            // Built before the base initialisation runs. The parent callbacks stay null here when
            // the parent did not supply them.
            PortalDetailParameters = new()
            {
                ClipboardService = ClipboardService,
                AppNotifier = AppNotifier,
                NavManager = NavManager,
                BaseUri = NavManager.BaseUri,
                CreateOrDeleteUser = CreateOrDeleteUser,
                UpdateUserRole = UpdateUserRole,
                CreateOrRemoveMembership = CreateOrRemoveMembership,
                GetProfileInfo = PortalDetailParametersFromParent?.GetProfileInfo,
                SetProfileOrgList = PortalDetailParametersFromParent?.SetProfileOrgList,
            };

            // Only a null list triggers the reload, so a non-null empty list is kept as it is.
            if (OrgList == null)
            {
                if (PortalDetailParametersFromParent?.SetProfileOrgList != null)
                {
                    await PortalDetailParametersFromParent.SetProfileOrgList();
                }
            }
            await base.OnInitializedAsync();
        }

        public async Task CreateOrDeleteUser(bool isActive, UserViewModel userToCreate)
        {
            await Task.CompletedTask;
            throw new Exception("NEEDS TO BE REDONE");
        }


        public async Task UpdateUserRole(UserRole role, LoginDataDto.LoginOrgUser org)
        {
            int userId = org.UserId;
            string orgCode = org.OrgCode;

            // IsActive is copied from the existing organisation record, so a role change keeps the
            // current activation state.
            UserUpdateDto userUpdateDto = new()
            {
                IsActive = org.IsActive,
            };

            // Maps the role to the two flags, for example Owner gives IsOwner true and IsAdmin
            // false. A role outside these three cases leaves both flags as UserUpdateDto
            // initialises them.
            switch (role)
            {
                case UserRole.Admin:
                    userUpdateDto.IsAdmin = true;
                    userUpdateDto.IsOwner = false;
                    break;
                case UserRole.Owner:
                    userUpdateDto.IsOwner = true;
                    userUpdateDto.IsAdmin = false;
                    break;
                case UserRole.Member:
                    userUpdateDto.IsOwner = false;
                    userUpdateDto.IsAdmin = false;
                    break;
            }

            try
            {
                // The user is addressed by organisation code and then by user id. After a
                // successful update the profile is re-fetched so UserData shows the new role, but
                // only when the parent supplied GetProfileInfo.
                await PortalService.Org[orgCode].User[userId].UpdateAsync(userUpdateDto);
                if (PortalDetailParametersFromParent?.GetProfileInfo != null)
                {
                    UserData = await PortalDetailParametersFromParent.GetProfileInfo();
                }
            }
            catch (Exception ex)
            {
                // Failures from the update or from the re-fetch are shown as a message and
                // swallowed, so callers never see the exception.
                SnackBar.ShowSnackBar(ex.Message);
            }
        }

        public async Task CreateOrRemoveMembership(bool isActive, PortalGroupViewModel groupToUpdate)
        {

            // isActive true means create a membership; false means remove one.
            if (isActive)
            {
                // A MembershipId of null or 0 means there is no membership. Any other value, such
                // as 42, means one exists, so creation is refused and the list reload at the end
                // is skipped.
                if(groupToUpdate.MembershipId != null && groupToUpdate.MembershipId != 0)
                {
                    SnackBar.ShowSnackBar("Membership already exists");
                    return;
                }
                try
                {
                    await PortalService.Org[groupToUpdate.OrgCode].Membership.CreateAsync(new MembershipUpdateDto { GroupId = groupToUpdate.GroupId, UserId = groupToUpdate.UserId });
                }
                catch (Exception)
                {
                    SnackBar.ShowSnackBar( "Error occured while calling membership create API");
                }

            }
            else
            {
                // Removing needs a real membership id. Null or 0 only shows a message, but the
                // list reload below still runs.
                if (groupToUpdate.MembershipId == null || groupToUpdate.MembershipId == 0)
                {
                    SnackBar.ShowSnackBar( "Membership id is null");
                }
                else
                {
                    try
                    {

                        // The check above guarantees MembershipId here. A null UserId throws
                        // inline, and the catch reports it as a delete error.
                        await PortalService.Org[groupToUpdate.OrgCode].User[groupToUpdate.UserId ?? throw new Exception("Invalid User")].Memberships[groupToUpdate.MembershipId ?? throw new Exception("Invalid Membership")].DeleteAsync();
                    }
                    catch (Exception)
                    {
                        SnackBar.ShowSnackBar("Error occured while calling membership delete API");
                    }
                }
            }

            // Reached after create, delete or their failures, so the parent reloads the list even
            // when an API call failed.
            if (PortalDetailParametersFromParent?.SetProfileOrgList != null)
            {
                await PortalDetailParametersFromParent.SetProfileOrgList();
            }
        }

    }
}
