/*
 * Shows a panel of organisations for a profile, login or user screen, and lets the viewer change
 * org membership, per-org role and group membership. It builds its markup by hand through
 * RenderTreeBuilder: BuildRenderTree wraps RenderContent, which virtualizes OrgList and calls
 * RenderOrg for each entry. RenderOrg then splits into a title row (logo, name, action) and a
 * details area (role radios and group checkboxes). OnInitializedAsync awaits the cascaded
 * OrgService once to work out edit rights. Each change handler updates the entry in OrgList or
 * GroupList, calls the matching parent callback, sets the shared loading, success and error
 * fields, and re-renders. OnParametersSetAsync clears the status message every time the parent
 * passes parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using System.Threading.Tasks;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Interface;
using Microsoft.AspNetCore.Authorization;
using MudBlazor.Utilities;
using BraroLio.Common.Enums;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.Enums;
using Microsoft.AspNetCore.Components.Web;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

#nullable disable warnings

[Authorize]
public class CommonOrgAssignComponent: ComponentBase
{
    #region Parameters
    
    // ALways required MUST BE SET : Parameter required for view purpose
    [Parameter] public required ProfileContentType ContentType { get; set; }
    // ALways required MUST BE SET : Parameter required for view purpose
    [Parameter] public required CommonUserProfile.UserDisplay DisplayUser { get; set; } = new CommonUserProfile.UserDisplay();

    /// <summary>
    /// Organisations to display. The change handlers write replacement or updated entries back into
    /// this same list instance, so the parent's list sees those changes.
    /// </summary>
    [Parameter] 
    public List<LoginDataDto.LoginOrgUser> OrgList { get; set; }
    
    /// <summary>
    /// Groups across all organisations; RenderOrgDetails filters them by OrgId for each org.
    /// OnGroupChanged edits entries of this list in place.
    /// </summary>
    [Parameter] 
    public List<PortalGroupViewModel> GroupList { get; set; }
    
    /// <summary>
    /// Called when a login's org switch is toggled, with the new state, the org as rendered, and a
    /// user DTO carrying the displayed LoginId. It must return true on success; false makes
    /// OnOrgChanged put the original entry back.
    /// </summary>
    [Parameter] 
    public Func<bool, LoginDataDto.LoginOrgUser, UserUpdateDto, Task<bool>> OnUpdateOrg { get; set; }
    
    /// <summary>
    /// Called with the org entry's UserId and a DTO holding the active, admin and owner flags
    /// derived from the chosen role.
    /// </summary>
    [Parameter] 
    public Func<int, UserUpdateDto, Task<bool>> OnUpdateUserRole { get; set; }
    
    /// <summary>
    /// Called with the new checked state and the group entry, which has already been updated; false
    /// makes OnGroupChanged revert the checkbox.
    /// </summary>
    [Parameter] 
    public Func<bool, PortalGroupViewModel, Task<bool>> OnUpdateGroup { get; set; }
    #endregion
    [Inject] public AlsalioPortalService AlsalioPortalService { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    #region Cascades
    /// <summary>
    /// Awaited once in OnInitializedAsync. If it is absent, or resolves to null, the permission
    /// flags keep their restrictive defaults.
    /// </summary>
    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }
    [CascadingParameter] public ClientConfig ClientConfig { get; set; }
    #endregion
    #region Localvariables
    // These are general
    private OrgService _orgService;
    /// <summary>
    /// Set while a parent callback is pending. It disables the controls, shows the progress bar and
    /// hides the success and error output.
    /// </summary>
    private bool _isLoading = false;
    private bool _isSuccess = false;
    private string _errorMessage = string.Empty;
    /// <summary>
    /// This flag and the next default to false, and admin options default to disabled, so nothing
    /// is editable until OnInitializedAsync grants it.
    /// </summary>
    private bool _canEditGroup = false;
    private bool _canEditUser = false;
    private bool _isAdminOptionDisabled = true;
    protected MudColor BackgroundColor => ClientConfig.Theme.PaletteLight.AppbarBackground;
    #endregion

    #region Render
    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. Each
    /// number must stay constant for its source position and unique within its builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "MaxWidth", "1200px");
        builder.AddComponentParameter(2, "MaxHeight", "750px");
        builder.AddComponentParameter(3, "Class", "px-6");
        builder.AddComponentParameter(4, "MinHeight", "520px");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(6);
            paper.AddComponentParameter(7, "Typo", Typo.h6);
            paper.AddComponentParameter(8, "Class", "pt-6");
            // Example: a User content type gives "Select groups for this user ". MyProfile becomes
            // "profile" after "My" is stripped and the text is lowercased, giving "Select
            // organisations for this profile ".
            paper.AddAttribute(9, "ChildContent", (RenderFragment)(text =>
                text.AddContent(10, $"Select {(ContentType == ProfileContentType.User ? "groups" : "organisations")} for this {ContentType.ToString().Replace("My", string.Empty).ToLower()} ")));
            paper.CloseComponent();

            paper.OpenComponent<MudGrid>(12);
            paper.AddComponentParameter(13, "Spacing", 3);
            paper.AddAttribute(14, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(15);
                grid.AddComponentParameter(16, "sm", 12);
                grid.AddComponentParameter(17, "Class", "pb-0");
                grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(19);
                    item.AddComponentParameter(20, "Class", "mt-8");
                    item.AddComponentParameter(21, "Elevation", 0);
                    item.AddComponentParameter(22, "Outlined", false);
                    item.AddAttribute(23, "ChildContent", (RenderFragment)RenderContent);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        // Global styles used by RenderOrg's panel classes. They drop header padding, give
        // MyProfile headers a plain cursor, and hide the collapse body for the login and myprofile
        // classes, so only User panels show their details.
        builder.AddMarkupContent(162, "<style>\r\n    .mud-expand-panel-header {\r\n        padding: 0px 0px !important;\r\n    }\r\n\r\n    .myprofile > .mud-expand-panel-header {\r\n        cursor: default !important;\r\n    }\r\n\r\n    .login > .mud-collapse-container {\r\n        display: none !important;\r\n    }\r\n\r\n    .myprofile > .mud-collapse-container {\r\n        display: none !important;\r\n    }\r\n\r\n</style>");
    }

    /// <summary>
    /// The 4px div always keeps its height, so the progress bar appearing or disappearing does not
    /// shift the layout.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(24);
        builder.AddComponentParameter(25, "Style", "margin-bottom:20px;min-height:350px;padding:15px;");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderOrgList);
        builder.CloseComponent();

        builder.OpenElement(156, "div");
        builder.AddAttribute(157, "style", "height: 4px; width:100%");
        if (_isLoading)
        {
            builder.OpenComponent<MudProgressLinear>(158);
            builder.AddComponentParameter(159, "Color", Color.Primary);
            builder.AddComponentParameter(160, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders nothing for the list when OrgList is null or empty, but the status output below
    /// still appears.
    /// </summary>
    private void RenderOrgList(RenderTreeBuilder builder)
    {
        if (OrgList != null && OrgList.Count > 0)
        {
            builder.OpenElement(27, "div");
            // Vertical scrolling is forced only for Login content; the other types scroll only
            // past 600px height through max-height.
            builder.AddAttribute(28, "style", (ContentType == ProfileContentType.Login ? "overflow:scroll;" : "") + " max-height:600px; width:100%;overflow-x:hidden");

            builder.OpenComponent<Virtualize<LoginDataDto.LoginOrgUser>>(29);
            builder.AddComponentParameter(30, "Items", OrgList);
            builder.AddComponentParameter(31, "ChildContent", (RenderFragment<LoginDataDto.LoginOrgUser>)RenderOrg);
            builder.CloseComponent();

            // An admin target cannot have groups assigned, so the notice is shown for User content
            // whenever the displayed user is an admin or super admin.
            if (ContentType == ProfileContentType.User && (DisplayUser.IsSuperAdmin || DisplayUser.IsAdmin))
            {
                builder.OpenComponent<MudAlert>(136);
                builder.AddComponentParameter(137, "Style", "min-width:600px");
                builder.AddComponentParameter(138, "Severity", Severity.Info);
                builder.AddComponentParameter(139, "Dense", true);
                builder.AddAttribute(140, "ChildContent", (RenderFragment)(alert =>
                    alert.AddContent(141, "Admin has elevated permissions to all groups. Therefore, you cannot assign groups to this user")));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        // While a callback is pending, neither the success alert nor the error message is shown.
        if (_isLoading) return;

        if (_isSuccess)
        {
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "d-flex");
            builder.AddAttribute(144, "style", "justify-content:center; height:40px");
            builder.OpenComponent<MudAlert>(145);
            builder.AddComponentParameter(146, "Style", "min-width:600px");
            builder.AddComponentParameter(147, "Severity", Severity.Success);
            builder.AddComponentParameter(148, "Dense", true);
            builder.AddAttribute(149, "ChildContent", (RenderFragment)(alert =>
                alert.AddContent(150, "Saved successfully")));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // The error component is always emitted, and its visibility follows whether _errorMessage
        // is empty.
        builder.OpenComponent<AlsalioErrorMessage>(151);
        builder.AddComponentParameter(152, "Message", _errorMessage);
        builder.AddComponentParameter(153, "Size", AlsalioErrorMessage.ErrorSize.Small);
        builder.AddComponentParameter(154, "Visible", !string.IsNullOrEmpty(_errorMessage));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each org becomes an expansion panel whose Expanded state mirrors IsSelectedOrg. For Login
    /// and MyProfile, the CSS block in BuildRenderTree hides the expanded body.
    /// </summary>
    private RenderFragment RenderOrg(LoginDataDto.LoginOrgUser org) => builder =>
    {
        builder.OpenComponent<MudPaper>(32);
        builder.AddComponentParameter(33, "Class", "mx-2 my-3 w-100");
        builder.AddComponentParameter(34, "Elevation", 0);
        builder.AddComponentParameter(35, "Style", (ContentType == ProfileContentType.User ? "border:2px solid var(--mud-palette-background-grey); border-radius:4px;" : "") + " align-items:center");
        builder.AddAttribute(36, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudExpansionPanels>(37);
            paper.AddComponentParameter(38, "Elevation", 0);
            paper.AddAttribute(39, "ChildContent", (RenderFragment)(panels =>
            {
                panels.OpenComponent<MudExpansionPanel>(40);
                // These class names are the hooks used by the style block in BuildRenderTree.
                panels.AddComponentParameter(41, "Class", ContentType == ProfileContentType.MyProfile ? "myprofile" : ContentType == ProfileContentType.Login ? "login" : "user");
                panels.AddComponentParameter(42, "HideIcon", true);
                panels.AddComponentParameter(43, "Expanded", org.IsSelectedOrg);
                panels.AddComponentParameter(44, "Style", "padding:0 0 !important");
                panels.AddAttribute(45, "TitleContent", RenderOrgTitle(org));
                panels.AddAttribute(99, "ChildContent", RenderOrgDetails(org));
                panels.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private RenderFragment RenderOrgTitle(LoginDataDto.LoginOrgUser org) => builder =>
    {
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "style", "padding: 5px 10px");
        builder.OpenComponent<MudGrid>(48);
        builder.AddComponentParameter(49, "Style", (ContentType == ProfileContentType.Login || ContentType == ProfileContentType.MyProfile ? "border:2px solid var(--mud-palette-background-grey); border-radius:4px; margin-bottom:4px;" : "") + " align-items:center");
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(51);
            grid.AddComponentParameter(52, "md", 2);
            grid.AddComponentParameter(53, "xl", 2);
            grid.AddAttribute(54, "ChildContent", (RenderFragment)(item =>
            {
                // Looked up for every rendered title, so each org shows its own configured logo
                // and primary colour.
                var (imgPath, background) = GetOrgLogoAndColor(org.OrgCode);
                item.OpenComponent<MudImage>(55);
                item.AddComponentParameter(56, "Src", imgPath);
                item.AddComponentParameter(57, "Elevation", 25);
                item.AddComponentParameter(58, "Class", "rounded-lg mr-3");
                item.AddComponentParameter(59, "Style", $"height:50px;width:70%; padding:8px; object-fit:contain; background-color:{background}");
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(61);
            grid.AddComponentParameter(62, "md", 6);
            grid.AddComponentParameter(63, "xl", 8);
            grid.AddAttribute(64, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<AlsalioText>(65);
                item.AddComponentParameter(66, "Typo", Typo.body1);
                item.AddAttribute(67, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenElement(68, "b");
                    text.AddContent(69, org.OrgName);
                    text.CloseElement();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(71);
            grid.AddComponentParameter(72, "md", 4);
            grid.AddComponentParameter(73, "xl", 2);
            grid.AddComponentParameter(74, "Class", "justify-content-end");
            grid.AddAttribute(75, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudStack>(76);
                item.AddComponentParameter(77, "Row", true);
                item.AddComponentParameter(78, "Class", "gap-0");
                item.AddComponentParameter(79, "Style", "align-items:center;");
                item.AddAttribute(80, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudItem>(81);
                    stack.AddComponentParameter(82, "md", 12);
                    stack.AddComponentParameter(83, "Style", "display:flex; justify-content:end");
                    stack.AddAttribute(84, "ChildContent", RenderOrgAction(org));
                    stack.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Login content gets a membership switch. MyProfile content with more than one org gets a
    /// Switch button. Every other case renders no action.
    /// </summary>
    private RenderFragment RenderOrgAction(LoginDataDto.LoginOrgUser org) => builder =>
    {
        if (ContentType == ProfileContentType.Login)
        {
            builder.OpenComponent<MudSwitch<bool>>(85);
            // Disabled while a callback is pending, or when the displayed login is the signed-in
            // user's own, so the current user cannot toggle their own org membership.
            builder.AddComponentParameter(86, "Disabled", ContentType == ProfileContentType.MyProfile
                                                          || DisplayUser.LoginId == _orgService?.UserDataDto.LoginId
                                                          || _isLoading);
            builder.AddComponentParameter(87, "Value", org.IsSelectedOrg);
            builder.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<bool>(this, isActive => OnOrgChanged(isActive, org)));
            builder.AddComponentParameter(89, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        // With a single organisation there is nowhere to switch to, so no button is shown.
        if (ContentType == ProfileContentType.MyProfile && OrgList.Count > 1)
        {
            builder.OpenComponent<MudButton>(90);
            // The org the signed-in user is already in cannot be switched to.
            builder.AddComponentParameter(91, "Disabled", org.OrgCode == _orgService?.UserDataDto.OrgCode);
            builder.AddComponentParameter(92, "Variant", Variant.Outlined);
            builder.AddComponentParameter(93, "Color", Color.Primary);
            builder.AddComponentParameter(94, "Size", Size.Small);
            builder.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchOrg(org)));
            builder.AddComponentParameter(96, "Style", "text-transform:none");
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(button => button.AddContent(98, "Switch")));
            builder.CloseComponent();
        }
    };

    /// <summary>
    /// Only User content has details. For the other types this fragment is empty and the panel body
    /// is hidden by CSS anyway.
    /// </summary>
    private RenderFragment RenderOrgDetails(LoginDataDto.LoginOrgUser org) => builder =>
    {
        if (ContentType != ProfileContentType.User) return;

        builder.OpenComponent<MudPaper>(100);
        builder.AddComponentParameter(101, "Elevation", 0);
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudRadioGroup<UserRole>>(103);
            // Role editing needs the "/org/user" edit permission, is blocked for the signed-in
            // user's own login, and is blocked while a callback is pending.
            paper.AddComponentParameter(104, "Disabled", !_canEditUser
                                                          || ContentType == ProfileContentType.MyProfile
                                                          || DisplayUser.LoginId == _orgService?.UserDataDto.LoginId
                                                          || _isLoading);
            paper.AddComponentParameter(105, "Value", org.SelectedRole);
            paper.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<UserRole>(this, role => OnRoleChanged(role, org)));
            paper.AddAttribute(107, "ChildContent", (RenderFragment)(radios =>
            {
                radios.OpenComponent<MudRadio<UserRole>>(108);
                radios.AddComponentParameter(109, "Value", UserRole.Admin);
                // The Admin choice stays disabled unless the signed-in user is an admin or system
                // admin, as computed in OnInitializedAsync.
                radios.AddComponentParameter(110, "Disabled", _isAdminOptionDisabled);
                radios.AddComponentParameter(111, "Color", Color.Primary);
                radios.AddAttribute(112, "ChildContent", (RenderFragment)(radio => radio.AddContent(113, UserRole.Admin.ToString())));
                radios.CloseComponent();

                radios.OpenComponent<MudRadio<UserRole>>(115);
                radios.AddComponentParameter(116, "Value", UserRole.Owner);
                radios.AddComponentParameter(117, "Color", Color.Primary);
                radios.AddAttribute(118, "ChildContent", (RenderFragment)(radio => radio.AddContent(119, "Retailer Staff Member")));
                radios.CloseComponent();

                radios.OpenComponent<MudRadio<UserRole>>(121);
                radios.AddComponentParameter(122, "Value", UserRole.User);
                radios.AddComponentParameter(123, "Color", Color.Primary);
                radios.AddAttribute(124, "ChildContent", (RenderFragment)(radio => radio.AddContent(125, UserRole.User.ToString())));
                radios.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(126);
        builder.AddComponentParameter(127, "Elevation", 0);
        builder.AddComponentParameter(128, "Style", "max-height:400px;overflow:scroll;overflow-x:hidden");
        builder.AddAttribute(129, "ChildContent", (RenderFragment)(paper =>
        {
            // An admin role hides all group checkboxes, matching the notice in RenderOrgList.
            if (GroupList == null || org.SelectedRole == UserRole.Admin) return;

            foreach (PortalGroupViewModel group in GroupList.Where(gr => gr.OrgId == org.OrgId).ToList())
            {
                paper.OpenComponent<MudCheckBox<bool>>(130);
                paper.AddComponentParameter(131, "Value", group.IsSelectedGroup);
                // CanEditGroup returns true when editing must be blocked, so it feeds Disabled
                // directly.
                paper.AddComponentParameter(132, "Disabled", CanEditGroup());
                paper.AddComponentParameter(133, "ValueChanged", EventCallback.Factory.Create<bool>(this, isActive => OnGroupChanged(isActive, group)));
                paper.AddAttribute(134, "ChildContent", (RenderFragment)(checkBox => checkBox.AddContent(135, group.GroupName)));
                paper.CloseComponent();
            }
        }));
        builder.CloseComponent();
    };
    #endregion
    
    #region On Initialized Async Parameter Set Async
    /// <summary>
    /// Resolves the cascaded OrgService and asks it for edit rights on the user and group pages. It
    /// decides on the Admin radio from the signed-in user's flags.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider is null) return;
        _orgService = await OrgServiceProvider;
        if (_orgService is null) return;
        _canEditUser = await _orgService.AllowedAccess("/org/user", Permission.Edit, true);
        _isAdminOptionDisabled = !_orgService.UserDataDto.IsAdmin && !_orgService.UserDataDto.IsSystemAdmin;
        _canEditGroup = await _orgService.AllowedAccess("/org/group", Permission.Edit, true);
    }
    /// <summary>
    /// Runs on every parameter update from the parent, so a success or error message from an
    /// earlier change disappears on the next parent render.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        _isSuccess = false;
        _errorMessage = "";
        return base.OnParametersSetAsync();
    }
    #endregion
    
    /// <summary>
    /// Uses the per-org client configuration for the current base URI. A missing menu logo URL
    /// falls back to the placeholder image, and the org's light-theme primary colour becomes the
    /// logo background.
    /// </summary>
    private (string, MudColor) GetOrgLogoAndColor(string orgCode)
    {
        ClientConfig clientConfig = AlsalioPortalService.Configuration.ClientConfig(orgCode, Navigation.BaseUri);
        string imgPath = string.IsNullOrEmpty(clientConfig.MenuPageLogoWebUrl) ? "img/logo_placeholder.png" : clientConfig.MenuPageLogoWebUrl;
        var background = clientConfig.Theme.PaletteLight.Primary;
        
        return (imgPath, background);
    }

    /// <summary>
    /// Ignores the toggle when the displayed login is the signed-in user's own, mirroring the
    /// switch's Disabled rule.
    /// </summary>
    private async void OnOrgChanged(bool? active, LoginDataDto.LoginOrgUser selectedOrg)
    {
        if (OrgList is null || DisplayUser.LoginId == _orgService?.UserDataDto.LoginId) return;
        
        _isLoading = true;
        
        LoginDataDto.LoginOrgUser org = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);
        int index = OrgList.IndexOf(org);
        // A fresh copy holding the new IsSelectedOrg goes into the list, so the selected count
        // below already reflects the toggle. The original object is kept for the rollback.
        LoginDataDto.LoginOrgUser updatedOrg = new LoginDataDto.LoginOrgUser
        {
            OrgId = org.OrgId, OrgCode = org.OrgCode, OrgName = org.OrgName, OrgUserId = org.OrgUserId,
            OrgUserName = org.OrgUserName, SelectedRole = org.SelectedRole, IsSelectedOrg = active.GetValueOrDefault()
        };
        if (index != -1)
        {
            OrgList[index] = updatedOrg;
        }
        
        UserUpdateDto updatedUser = new UserUpdateDto()
        {
            LoginId = DisplayUser.LoginId, IsActive = true
        };
        // If the is at least one other organisation is selected, then we can continue by assigning its group to this user
        // Otherwise not.
        if (OrgList.Count(o => o.IsSelectedOrg) == 0 && active == false) 
        {
            _isSuccess = false;
            _errorMessage = "At least one orgnisation most be associated with a login. If you want to remove all organisations please deactivate login.";
        }
        else if (OnUpdateOrg is not null)
        {
            // If no callback is supplied, _isSuccess keeps whatever value it had before.
            _isSuccess = await OnUpdateOrg(active.GetValueOrDefault(), selectedOrg, updatedUser);
        }

        if (!_isSuccess)
        {
            // An existing message, such as the last-organisation rule, is kept. Otherwise a
            // generic message is used.
            _errorMessage = string.IsNullOrEmpty(_errorMessage) ? "Error changing login for the org. Please contact administration" : _errorMessage;
            updatedOrg.IsSelectedOrg = !active ?? false;
            if (index != -1)
            {
                // Putting the original object back restores its previous IsSelectedOrg, so the
                // switch snaps back on the next render.
                OrgList[index] = org;
            }
        }
        
        _isLoading = false;
        StateHasChanged();
    }
    
    /// <summary>
    /// Acts only when the role really changes and the org entry belongs to the displayed user.
    /// </summary>
    private async void OnRoleChanged(UserRole role, LoginDataDto.LoginOrgUser selectedOrg)
    {
        if (OrgList is null || role == selectedOrg.SelectedRole || DisplayUser.UserId != selectedOrg.UserId) return;
        
        _isLoading = true;
        
        LoginDataDto.LoginOrgUser org = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);
        int index = OrgList.IndexOf(org);
        
        org.SelectedRole = role;
        // Admin sets both admin and owner flags, Owner sets only owner, and User clears both. The
        // flags are written on the list's own entry before the callback runs.
        switch (role)
        {
            case UserRole.Admin:
                org.IsAdmin = true;
                org.IsOwner = true;
                break;
            case UserRole.Owner:
                org.IsOwner = true;
                org.IsAdmin = false;
                break;
            case UserRole.User:
                org.IsOwner = false;
                org.IsAdmin = false;
                break;
        }
        
        if (index != -1)
        {
            OrgList[index] = org;
        }
        
        // The DTO carries only the flags. The user is identified by the UserId passed to the
        // callback alongside it.
        UserUpdateDto updateUser = new UserUpdateDto();
        updateUser.IsActive = org.IsActive;
        updateUser.IsAdmin = org.IsAdmin;
        updateUser.IsOwner = org.IsOwner;

        if (OnUpdateUserRole is not null)
        {
            _isSuccess = await OnUpdateUserRole(org.UserId, updateUser);
        }
        
        // On failure only the message is set. The entry's role and flags keep the values written
        // above.
        if(!_isSuccess)
        {
            _errorMessage = "Error changing role for this user. Please contact administration";
        }

        _isLoading = false;
        StateHasChanged();
    }
    
    private async void OnGroupChanged(bool? isChecked, PortalGroupViewModel selectedGroup)
    {
        // Acts only for groups whose UserId matches the displayed user.
        if (GroupList is null || DisplayUser.UserId != selectedGroup.UserId) return;
        
        _isLoading = true;
        
        PortalGroupViewModel? group = GroupList.FirstOrDefault(gr => 
            gr.GroupId == selectedGroup.GroupId);
        
        if (group == null)
            return;
        
        int index = GroupList.IndexOf(group);
        // The entry is updated before the callback so the checkbox reflects the click at once. On
        // failure it is set back to the opposite of the clicked value.
        group.IsSelectedGroup = isChecked.GetValueOrDefault();
        if (index != -1)
        {
            GroupList[index] = group;
        }
        
        if (OnUpdateGroup is not null)
        {
            _isSuccess = await OnUpdateGroup(isChecked.GetValueOrDefault(), group);
        }
        
        if (!_isSuccess)
        {
            _errorMessage = "Error updating groups for this user. Please contact administration";
            group.IsSelectedGroup = !isChecked ?? false;
            if (index != -1)
            {
                GroupList[index] = group;
            }
        }
        _isLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Returns true when group checkboxes must be disabled: for the signed-in user's own login, on
    /// MyProfile content, while loading, or without the "/org/group" edit permission.
    /// </summary>
    private bool CanEditGroup()
    {
        return DisplayUser.LoginId == _orgService?.UserDataDto.LoginId || ContentType == ProfileContentType.MyProfile 
                                                                       || _isLoading 
                                                                       || !_canEditGroup;
    }

    /// <summary>
    /// Navigates to the chosen organisation through the NavigateToOrg extension, passing true as
    /// its second argument.
    /// </summary>
    private void OnSwitchOrg(LoginDataDto.LoginOrgUser selectedOrg)
    {
        Navigation.NavigateToOrg(selectedOrg.OrgCode, true);
    }
}
