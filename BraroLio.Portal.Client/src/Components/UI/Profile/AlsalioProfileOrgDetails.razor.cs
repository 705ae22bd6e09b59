/*
 * Shows a user's organisation memberships as expandable panels, each with a selection switch, a
 * role radio group and checkboxes for that organisation's groups. User changes are passed up
 * through the delegates held in ProfileDetailParameters. Edit permissions are fetched once on
 * initialisation and decide which controls are enabled. Each change handler finds the matching
 * entry in the parent-supplied OrgList or GroupList, swaps it for a fresh copy carrying the new
 * state, and then awaits the parent's delegate. Rendering is built by hand: BuildRenderTree
 * virtualises OrgList and calls RenderOrgPanel for each entry, which uses RenderOrgTitle for the
 * header and RenderOrgContent for the body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.User;
using static BraroLio.Portal.Model.Interface.LoginDataDto;

namespace BraroLio.Portal.Client.Components.UI.Profile
{
    /// <summary>
    /// Components -> Profile -> AlsalioProfileOrgDetails is used to show organisations and group details.
    /// </summary>
    [Authorize]
    public class AlsalioProfileOrgDetails : AlsalioComponentBase
    {
        /// <summary>
        /// Type
        /// </summary>
        [Parameter]
        public ProfileContentType Type { get; set; }

        /// <summary>
        /// Org code
        /// </summary>
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// User list which denotes list of organisation user.
        /// </summary>
        [Parameter]
        public List<LoginOrgUser>? OrgList { get; set; }

        /// <summary>
        /// Group list
        /// </summary>
        [Parameter]
        public List<PortalGroupViewModel>? GroupList { get; set; }

        /// <summary>
        /// User model 
        /// </summary>
        [Parameter]
        public UserViewModel User { get; set; } = new();

        /// <summary>
        /// Profile detail parameters
        /// </summary>
        [Parameter]
        public PortalProfileDetailParameters ProfileDetailParameters { get; set; } = new();

        /// <summary>
        /// Show organisation alert
        /// </summary>
        private bool _showOrgAlert = true;

        /// <summary>
        /// Set in OnInitializedAsync from the "/org/group" edit permission. It only enables group
        /// checkboxes when IsEditGroup finds neither own-profile condition true.
        /// </summary>
        private bool _canEditGroup;
        /// <summary>
        /// Set in OnInitializedAsync from the "/org/user" edit permission. It enables both the
        /// organisation switch and the role radio group, so both lock together when it is false.
        /// </summary>
        private bool _canEditUser;
        /// <summary>
        /// Readonly, so only an initializer or a constructor could set it. This class has neither,
        /// so it stays false, and the own-profile checks rely on Type and the permission flags
        /// alone.
        /// </summary>
        private readonly bool _isOwnProfile;

        /// <summary>
        /// Overriding OnInitializedAsync
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The base initialisation runs first, before the permission lookups below.
            await base.OnInitializedAsync();

            // Blazor can render while this await is pending, and both flags are still false then.
            // The first render therefore shows the switches, radios and checkboxes as disabled
            // until the checks finish and the component re-renders.
            _canEditUser = await HasPermission(new AlsalioPermissionParameter
            { Resource = "/org/user", Permission = BraroLio.Portal.Model.Permission.Edit });
            _canEditGroup = await HasPermission(new AlsalioPermissionParameter
            { Resource = "/org/group", Permission = BraroLio.Portal.Model.Permission.Edit });
        }

        /// <summary>
        /// Method to decide whether group selection is disabled
        /// </summary>
        /// <returns>True when group selection is disabled, false otherwise</returns>
        private bool IsEditGroup()
        {
            // The method name reads like a question, but true means the group checkboxes are
            // disabled. For example, Type MyProfile returns true even when _canEditGroup is true.
            if (Type == ProfileContentType.MyProfile || _isOwnProfile)
            {
                return true;
            }

            // Outside the own-profile cases, edit rights decide. _canEditGroup false gives true,
            // so the checkboxes are disabled.
            return !_canEditGroup;
        }

        /// <summary>
        /// Used to close organisation alert
        /// </summary>
        private void CloseAlert()
        {
            // The alert's close callback is created through EventCallback.Factory with this
            // component as receiver, so a re-render follows and the alert drops out of
            // BuildRenderTree.
            _showOrgAlert = false;
        }

        /// <summary>
        /// Organisation change
        /// </summary>
        private async void OnOrgChanged(bool? active, LoginOrgUser selectedOrg)
        {
            // With no list there is nothing to match against, so the switch change is dropped and
            // no parent delegate is called.
            if (OrgList == null)
            {
                return;
            }

            // Entries are matched by OrgId rather than by reference, because the list entry may
            // already have been replaced by an earlier copy.
            var currOrg = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);

            var ind = OrgList.IndexOf(currOrg);
            // A new object replaces the list entry instead of changing the found one.
            // IsSelectedOrg takes the switch value, with null treated as false.
            var org = new LoginOrgUser
            {
                OrgId = currOrg.OrgId,
                OrgCode = currOrg.OrgCode,
                OrgName = currOrg.OrgName,
                OrgUserId = currOrg.OrgUserId,
                OrgUserName = currOrg.OrgUserName,
                UserId = currOrg.UserId,
                IsActive = currOrg.IsActive,
                IsSelectedOrg = active ?? false
            };

            // IndexOf gives -1 when the entry is not in the list, and then the list stays as it
            // was.
            if (ind != -1)
            {
                OrgList[ind] = org;
            }

            // Re-renders before the awaited delegates below, so the switch and the panel's
            // Expanded state reflect the new selection while the parent's calls are still running.
            StateHasChanged();

            // The shared User model is pointed at the chosen organisation before the parent is
            // told, because CreateOrDeleteUser receives this User object.
            User.OrgCode = currOrg.OrgCode;
            User.OrgId = currOrg.OrgId;
            User.UserId = currOrg.UserId;

            // Creation or deletion is awaited before GetProfileInfo, so the profile refresh runs
            // after that change has finished. Either delegate may be null and is then skipped.
            if (ProfileDetailParameters.CreateOrDeleteUser != null)
            {
                await ProfileDetailParameters.CreateOrDeleteUser(active ?? false, User);
            }

            if (ProfileDetailParameters.GetProfileInfo != null)
            {
                await ProfileDetailParameters.GetProfileInfo();
            }
        }

        /// <summary>
        /// Group change
        /// </summary>
        private async void OnGroupChanged(bool? isChecked, PortalGroupViewModel selectedGroup)
        {
            if (GroupList == null)
            {
                return;
            }

            // Matched by GroupId. When no entry matches, the method returns before any copy or
            // delegate call.
            var currGroup = GroupList.FirstOrDefault(gr => gr.GroupId == selectedGroup.GroupId);
            if (currGroup == null)
            {
                return;
            }

            // Same replace-by-copy pattern as OnOrgChanged, with IsSelectedGroup taken from the
            // checkbox and null treated as false.
            var ind = GroupList.IndexOf(currGroup);
            var gi = new PortalGroupViewModel
            {
                OrgId = currGroup.OrgId,
                GroupId = currGroup.GroupId,
                GroupName = currGroup.GroupName,
                UserId = currGroup.UserId,
                OrgCode = currGroup.OrgCode,
                MembershipId = currGroup.MembershipId,
                IsSelectedGroup = isChecked ?? false
            };

            if (ind != -1)
            {
                GroupList[ind] = gi;
            }

            // The delegate gets the new copy gi, not the selectedGroup argument, so the parent
            // sees the updated IsSelectedGroup.
            if (ProfileDetailParameters?.CreateOrRemoveMembership != null)
            {
                await ProfileDetailParameters.CreateOrRemoveMembership(isChecked ?? false, gi);
            }
        }

        /// <summary>
        /// Update user role
        /// </summary>
        /// <param name="role">Selected role</param>
        /// <param name="selectedOrg">Selected organisation</param>
        private async void OnRoleChanged(UserRole role, LoginOrgUser selectedOrg)
        {
            if (OrgList == null)
            {
                return;
            }

            // Matched by OrgId, as in OnOrgChanged, so a replaced list entry is still found.
            var currOrg = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);

            var ind = OrgList.IndexOf(currOrg);
            // The copy keeps the organisation's selected state and keeps IsActive as
            // it was. Only the role flags are set below.
            var org = new LoginOrgUser
            {
                OrgId = currOrg.OrgId,
                OrgCode = currOrg.OrgCode,
                OrgName = currOrg.OrgName,
                OrgUserId = currOrg.OrgUserId,
                OrgUserName = currOrg.OrgUserName,
                UserId = currOrg.UserId,
                IsSelectedOrg = currOrg.IsSelectedOrg,
                IsActive = currOrg.IsActive
            };

            // The three roles map to the two flags. Admin gives IsAdmin true and IsOwner false,
            // Owner gives the reverse, and None clears both. Any other UserRole value leaves both
            // flags at the new object's defaults.
            if (role == UserRole.Admin)
            {
                org.IsAdmin = true;
                org.IsOwner = false;
            }
            else if (role == UserRole.Owner)
            {
                org.IsOwner = true;
                org.IsAdmin = false;
            }
            else if (role == UserRole.None)
            {
                org.IsOwner = false;
                org.IsAdmin = false;
            }

            // As in the other handlers, the list is changed only when the entry was found.
            if (ind != -1)
            {
                OrgList[ind] = org;
            }

            // The parent gets the role and the selectedOrg passed in from the radio group, not the
            // copy built above.
            if (ProfileDetailParameters?.UpdateUserRole != null)
            {
                await ProfileDetailParameters.UpdateUserRole(role, selectedOrg);
            }
        }

        /// <summary>
        /// Renders the organisation alert and the organisation panels
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Upper block: a grid item that holds the dismissible info alert.
            builder.OpenComponent<MudGrid>(0);
            builder.AddAttribute(1, "md", "12");
            builder.AddAttribute(2, "Class", "d-flex mt-0");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(4);
                gridBuilder.AddAttribute(5, "md", 6);
                gridBuilder.AddAttribute(6, "Class", "ml-3 my-8");
                gridBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    // The alert is shown only on profiles other than MyProfile, and only until
                    // CloseAlert clears _showOrgAlert for this component instance.
                    if (_showOrgAlert && Type != ProfileContentType.MyProfile)
                    {
                        itemBuilder.OpenComponent<MudAlert>(8);
                        itemBuilder.AddAttribute(9, "Severity", Severity.Info);
                        itemBuilder.AddAttribute(10, "ContentAlignment", HorizontalAlignment.Start);
                        itemBuilder.AddAttribute(11, "ShowCloseIcon", true);
                        // Created with this as receiver so that CloseAlert runs through the
                        // component's event handling and triggers a re-render.
                        itemBuilder.AddAttribute(12, "CloseIconClicked", EventCallback.Factory.Create<MudAlert>(this, CloseAlert));
                        itemBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(alertBuilder =>
                            alertBuilder.AddMarkupContent(14, "Select Organisations and groups for this login")));
                        itemBuilder.CloseComponent();
                    }
                }));
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(15);
            builder.AddAttribute(16, "Outlined", true);
            builder.AddAttribute(17, "Elevation", 0);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudGrid>(19);
                paperBuilder.AddAttribute(20, "Style", "margin-bottom:20px;min-height:350px;padding:15px;");
                paperBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    // A null or empty OrgList renders an empty outlined paper of minimum height,
                    // with no panels.
                    if (OrgList != null && OrgList.Count > 0)
                    {
                        // Virtualize renders only the entries in or near view, so RenderOrgPanel
                        // runs for those rather than for every organisation at once.
                        listBuilder.OpenComponent<Virtualize<LoginOrgUser>>(22);
                        listBuilder.AddAttribute(23, "Items", OrgList);
                        // Each item template closes over its own org, so the panel built for one
                        // entry always passes that entry to its handlers.
                        listBuilder.AddAttribute(24, "ChildContent", (RenderFragment<LoginOrgUser>)(org => orgBuilder => RenderOrgPanel(orgBuilder, org)));
                        listBuilder.CloseComponent();
                    }
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one organisation with its switch, role choice and groups
        /// </summary>
        private void RenderOrgPanel(RenderTreeBuilder builder, LoginOrgUser org)
        {
            // Full width on extra-small screens and half width from md up, so two panels sit side
            // by side on wider screens.
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "md", 6);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudExpansionPanels>(4);
                itemBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(panelsBuilder =>
                {
                    panelsBuilder.OpenComponent<MudExpansionPanel>(6);
                    panelsBuilder.AddAttribute(7, "HideIcon", true);
                    // The panel opens when the organisation is selected. Turning the switch on
                    // expands it once the component re-renders.
                    panelsBuilder.AddAttribute(8, "Expanded", org.IsSelectedOrg);
                    panelsBuilder.AddAttribute(9, "TitleContent", (RenderFragment)(titleBuilder => RenderOrgTitle(titleBuilder, org)));
                    panelsBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(contentBuilder => RenderOrgContent(contentBuilder, org)));
                    panelsBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the organisation title with logo, code and selection switch
        /// </summary>
        private void RenderOrgTitle(RenderTreeBuilder builder, LoginOrgUser org)
        {
            // Title row: a placeholder logo, the bold OrgCode and the selection switch, laid out
            // at widths 2, 9 and 1.
            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "Class", "d-flex");
            builder.AddAttribute(3, "Style", "align-items:center");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudItem>(5);
                paperBuilder.AddAttribute(6, "sm", 2);
                paperBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(logoBuilder =>
                {
                    logoBuilder.OpenComponent<MudImage>(8);
                    // Every organisation shows the same placeholder image.
                    logoBuilder.AddAttribute(9, "Src", "img/logo_placeholder.png");
                    logoBuilder.AddAttribute(10, "Elevation", 25);
                    logoBuilder.AddAttribute(11, "Class", "rounded-lg mr-3");
                    logoBuilder.AddAttribute(12, "Style", "height:50px;width:70px");
                    logoBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();

                paperBuilder.OpenComponent<MudItem>(13);
                paperBuilder.AddAttribute(14, "sm", 9);
                paperBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(codeBuilder =>
                {
                    codeBuilder.OpenComponent<MudText>(16);
                    codeBuilder.AddAttribute(17, "Typo", Typo.body2);
                    codeBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.OpenElement(19, "b");
                        textBuilder.AddContent(20, org.OrgCode);
                        textBuilder.CloseElement();
                    }));
                    codeBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();

                paperBuilder.OpenComponent<MudItem>(21);
                paperBuilder.AddAttribute(22, "sm", 1);
                paperBuilder.AddAttribute(23, "Class", "justify-content-end");
                paperBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(switchBuilder =>
                {
                    switchBuilder.OpenComponent<MudSwitch<bool>>(25);
                    // The switch is disabled on MyProfile, on the own profile, or without user
                    // edit permission. For example, a non-MyProfile type with _canEditUser false
                    // is still locked.
                    switchBuilder.AddAttribute(26, "Disabled", Type == ProfileContentType.MyProfile || _isOwnProfile || !_canEditUser);
                    switchBuilder.AddAttribute(27, "Value", org.IsSelectedOrg);
                    // The switch value is passed to OnOrgChanged as bool?, so it always arrives
                    // non-null here.
                    switchBuilder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<bool>(this, isActive => OnOrgChanged(isActive, org)));
                    switchBuilder.AddAttribute(29, "Color", Color.Primary);
                    switchBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the role choice and group checkboxes of an organisation
        /// </summary>
        private void RenderOrgContent(RenderTreeBuilder builder, LoginOrgUser org)
        {
            // SelectedRole is recomputed from the flags on every render, so it always matches
            // IsAdmin and IsOwner. When both flags are true, Admin wins.
            if (org.IsAdmin)
            {
                org.SelectedRole = UserRole.Admin;
            }
            else if (org.IsOwner)
            {
                org.SelectedRole = UserRole.Owner;
            }
            else
            {
                org.SelectedRole = UserRole.None;
            }

            builder.OpenComponent<MudPaper>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                // Uses the same disabled rule as the switch, so the role and the membership of an
                // organisation can be edited only together.
                paperBuilder.OpenComponent<MudRadioGroup<UserRole>>(3);
                paperBuilder.AddAttribute(4, "Disabled", Type == ProfileContentType.MyProfile || _isOwnProfile || !_canEditUser);
                paperBuilder.AddAttribute(5, "Value", org.SelectedRole);
                // OnRoleChanged updates the flags, and the next render derives SelectedRole from
                // them.
                paperBuilder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<UserRole>(this, role => OnRoleChanged(role, org)));
                paperBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(radioBuilder =>
                {
                    radioBuilder.OpenComponent<MudRadio<UserRole>>(8);
                    radioBuilder.AddAttribute(9, "Value", UserRole.Admin);
                    radioBuilder.AddAttribute(10, "Color", Color.Primary);
                    radioBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(12, UserRole.Admin.ToString())));
                    radioBuilder.CloseComponent();

                    radioBuilder.OpenComponent<MudRadio<UserRole>>(13);
                    radioBuilder.AddAttribute(14, "Value", UserRole.Owner);
                    radioBuilder.AddAttribute(15, "Color", Color.Primary);
                    // The Owner value is labelled "Retailer Staff Member" on screen, while Admin
                    // and None show their enum names.
                    radioBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(17, "Retailer Staff Member")));
                    radioBuilder.CloseComponent();

                    radioBuilder.OpenComponent<MudRadio<UserRole>>(18);
                    radioBuilder.AddAttribute(19, "Value", UserRole.None);
                    radioBuilder.AddAttribute(20, "Color", Color.Primary);
                    radioBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(22, UserRole.None.ToString())));
                    radioBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(23);
            builder.AddAttribute(24, "Elevation", 0);
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(groupsBuilder =>
            {
                // Group checkboxes are hidden while the organisation's role is Admin. They show
                // for Owner and None.
                if (GroupList != null && org.SelectedRole != UserRole.Admin)
                {
                    // Only groups whose OrgId equals this organisation's OrgId are listed. An
                    // organisation with no matching groups renders an empty paper.
                    foreach (var group in GroupList.Where(gr => gr.OrgId == org.OrgId).ToList())
                    {
                        groupsBuilder.OpenComponent<MudCheckBox<bool>>(26);
                        // Unlike the switch and radios, the checkboxes are locked by IsEditGroup,
                        // which uses _canEditGroup rather than _canEditUser.
                        groupsBuilder.AddAttribute(27, "Disabled", IsEditGroup());
                        groupsBuilder.AddAttribute(28, "Value", group.IsSelectedGroup);
                        // The closure captures this loop's group, so each checkbox reports its own
                        // group to OnGroupChanged, which then finds it again by GroupId.
                        groupsBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, isActive => OnGroupChanged(isActive, group)));
                        groupsBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(31, group.GroupName)));
                        groupsBuilder.CloseComponent();
                    }
                }
            }));
            builder.CloseComponent();
        }
    }
}
