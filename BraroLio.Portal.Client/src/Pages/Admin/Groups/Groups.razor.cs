/*
 * Renders an admin page for an organisation's groups, with a searchable list on the left and, on
 * the right, a header for the selected group plus tabs for its users and permissions. On
 * initialisation it awaits the cascaded OrgService, loads the groups, picks the group from the
 * route or the first one, fetches its detail and members, and then reads create, update and delete
 * rights. Selecting, saving, deleting and removing a member all go through the OrgService API and
 * rebuild the tab list. A shared SelectedGroupModel in _current is the working copy that the form
 * edits, and _groupEditMode and _isNewGroup switch the header between read view, edit form and
 * new-group form. All markup is built by hand in BuildRenderTree and its helper methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Pages.Admin.Groups.Permission;
using BraroLio.Portal.Client.Pages.Admin.Groups.User;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using PortalPermission = BraroLio.Portal.Model.Permission;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Groups;

/// <summary>
/// Both routes map to this component. The second binds the integer segment to GroupId, while the
/// first leaves it null, so initialisation selects the first group and navigates to that group's id
/// URL.
/// </summary>
[Authorize]
[Route("/Org/{OrgCode}/Groups")]
[Route("/Org/{OrgCode}/Groups/{GroupId:int}")]

public class Groups : ComponentBase
{
    /// <summary>
    /// Form-level validator passed to MudForm. Its only rule is on Title, so group name uniqueness
    /// is checked separately by IsDuplicatedGroupName.
    /// </summary>
    private Groups.GroupModelValidator _validationRules = new ();
    /// <summary>
    /// The three rights flags stay false until the end of OnInitializedAsync, so the add button and
    /// the edit and delete icons stay hidden until the access checks return.
    /// </summary>
    private bool _canAddNewGroup;
    private bool _canEditGroup;
    private bool _canDeleteGroup;
    /// <summary>
    /// Bound to the left panel's search box and read by _filteredGroups on every render.
    /// </summary>
    private string _searchText = string.Empty;
    /// <summary>
    /// Starts true so both panels show loading until the first list load finishes; OnAddNewGroup
    /// ignores clicks while it is set. If no OrgService is cascaded, it is never cleared.
    /// </summary>
    private bool _loading = true;
    private List<GroupModel> _groups = new ();
    /// <summary>
    /// Recomputed on each read as a case-insensitive substring match on the group name, with a
    /// blank or whitespace search returning every group. For example, "adm" matches both "Admins"
    /// and "Sysadmin".
    /// </summary>
    ICollection<GroupModel> _filteredGroups => _groups.Where(i => string.IsNullOrWhiteSpace(_searchText) || (i.Text.Contains(_searchText, StringComparison.OrdinalIgnoreCase))).ToList();
    /// <summary>
    /// Working copy of the selected group that the edit form binds to and the tabs receive. Most
    /// selection changes replace it with a new instance rather than editing it in place.
    /// </summary>
    SelectedGroupModel _current = new ();
    /// <summary>
    /// The list item shown as selected. It is null while a new group is being added, and it can be
    /// a placeholder when the route id is not in the loaded page.
    /// </summary>
    private GroupModel? _selected;
    /// <summary>
    /// Set only while a delete runs; it disables the list and the header icon buttons.
    /// </summary>
    private bool _inProgress;
    /// <summary>
    /// Resolved once in OnInitializedAsync, and nearly every method returns early while it is null.
    /// </summary>
    private OrgService? _orgService;
    /// <summary>
    /// Filled by the component reference capture in BuildGroupHeader, which happens only while the
    /// edit form is rendered. The Save button lives inside that form, so it is set whenever
    /// OnUpdateGroup runs.
    /// </summary>
    private MudForm? _mainForm;
    private List<GroupTypeOption> _groupTypeOptions = new();
    /// <summary>
    /// Cleared at the start of each GetDetail and set when the detail or member fetch throws.
    /// </summary>
    private Exception? _DetailLoadingException;

    private bool _groupEditMode;
    /// <summary>
    /// Drives the Visible flag of the "Error deleting the group" message in the read-mode header.
    /// </summary>
    private bool _groupDeleteError;
    /// <summary>
    /// Replaced by RenderTabView and emptied when the API returns no groups; the detail view
    /// receives it as TabList.
    /// </summary>
    private List<AlsalioRightPanelDetailView.TabView> TabViews { get; set; } = [];
    /// <summary>
    /// Chooses create over update in OnUpdateGroup, hides the Cancel button, and lets
    /// IsDuplicatedGroupName reject any existing name, including the current one.
    /// </summary>
    private bool _isNewGroup = false;
    /// <summary>
    /// Used only for the secondary text colour of the group type line. The null-conditional access
    /// passes a null colour when no theme is cascaded.
    /// </summary>
    [CascadingParameter]
    protected MudTheme Theme { get; set; } = null!;

    [Inject]
    protected NavigationManager NavManager { get; set; } = null!;

    [Inject]
    public IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Cascaded task that yields the organisation service. When it is absent, initialisation stops
    /// before any loading.
    /// </summary>
    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }

    [Parameter]
    public int? GroupId { get; set; }

    [Parameter]
    public required string OrgCode { get; set; }

    /// <summary>
    /// The order matters here: the service must resolve before any API call. The list is loaded
    /// only when _groups is empty, and after GetGroupList has already chosen a selection, this
    /// block chooses again from the route id and reloads detail. The access checks run on every
    /// initialisation, whether or not the list was loaded.
    /// </summary>
    protected async override Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null)
            return;

        _orgService = await OrgServiceProvider;

        if (_orgService == null)
            return;

        // Navigating between this page's two routes reuses the same component instance, so this
        // method does not rerun on such navigation, and the guard keeps an already filled list
        // from being reloaded.
        if (!_groups.Any())
        {
            this._loading = true;
            await this.GetGroupList(this.GroupId);

            if (_groups.Any())
            {
                if (GroupId != null)
                {
                    // If no loaded group has the route id, _selected becomes null here, no detail
                    // is fetched, and _current keeps whatever GetGroupList left in it.
                    _selected = _groups.FirstOrDefault(x => x.Id == GroupId);
                }
                else
                {
                    _selected = _groups.FirstOrDefault();

                    if (_selected != null)
                    {
                        // Puts the chosen group's id in the address bar. For example, if group 7
                        // is first, this navigates to the URL that Url builds from "/Groups/7".
                        var url = _orgService.Url($"/Groups/{_selected.Id}");
                        this.NavManager.NavigateTo(url);
                    }
                }

                if (_selected != null)
                {
                    // GetDetail reuses the Detail and UserList already cached on the model, so a
                    // second call for the same model skips those requests when the members are
                    // already cached.
                    await GetDetail(_selected!);
                    RenderTabView();
                }
            }

            _loading = false;
        }

        // All three checks target the "/org/group" resource, which is the same resource that
        // BuildRenderTree uses to require Read access for the page.
        _canAddNewGroup = await _orgService.AllowedAccess("/org/group", PortalPermission.Create);
        _canEditGroup = await _orgService.AllowedAccess("/org/group", PortalPermission.Update);
        _canDeleteGroup = await _orgService.AllowedAccess("/org/group", PortalPermission.Delete);
    }

    /// <summary>
    /// Builds the two tabs, Users and Permissions, as render fragments that pass _current, OrgCode
    /// and the edit flags to child components. Callers invoke it after changing the selection or
    /// flags so that the detail view receives a new list instance. The Users tab also gets
    /// GetUsersList and DeleteMembership as callbacks, so fetching and removing members run through
    /// this page.
    /// </summary>
    public void RenderTabView()
    {
        TabViews = new List<AlsalioRightPanelDetailView.TabView>
        {
            new AlsalioRightPanelDetailView.TabView
            {
                Label = "Users",
                Component = builder =>
                {

                    builder.OpenComponent(0, typeof(GroupsAllocationForUsers));
                    builder.AddAttribute(1, nameof(GroupsAllocationForUsers.UsersList), _current.UserList);
                    builder.AddAttribute(2, nameof(GroupsAllocationForUsers.GroupData), _current);
                    builder.AddAttribute(3, nameof(GroupsAllocationForUsers.OrgCode), OrgCode);
                    // GetUsersList also writes _current.UserList when the fetch returns users, so
                    // the tab's fetch updates this page's state as well.
                    builder.AddAttribute(4, nameof(GroupsAllocationForUsers.OnFetchUsers), new Func<UserQueryDto,Task<List<UserViewModel>>>(GetUsersList));
                    builder.AddAttribute(5, nameof(GroupsAllocationForUsers.OnDeleteMembership), new Func<int,Task>(DeleteMembership));
                    builder.AddAttribute(6, nameof(GroupsAllocationForUsers.CanEditGroup), this._canEditGroup);
                    builder.AddAttribute(6, nameof(GroupsAllocationForUsers.NewGroup), this._isNewGroup);
                    builder.CloseComponent();
                }
            },
            new AlsalioRightPanelDetailView.TabView
            {
                Label = "Permissions",
                Component = builder =>
                {
                    builder.OpenComponent(0, typeof(PermissionsAllocationForGroups));
                    builder.AddAttribute(1, nameof(PermissionsAllocationForGroups.GroupData), _current);
                    builder.AddAttribute(2, nameof(PermissionsAllocationForGroups.OrgCode), OrgCode);
                    builder.AddAttribute(6, nameof(PermissionsAllocationForGroups.CanEditGroup), this._canEditGroup);
                    builder.AddAttribute(6, nameof(PermissionsAllocationForGroups.NewGroup), this._isNewGroup);
                    builder.CloseComponent();
                }
            }
        };
    }

    /// <summary>
    /// Acts only when the list hands back a GroupModel. It updates the URL first, then loads
    /// detail, leaves edit and new-group mode and rebuilds the tabs. Because GetDetail replaces
    /// _current, switching groups discards any unsaved form edits.
    /// </summary>
    private async Task OnSelectedChanged(object value)
    {
        if (value is GroupModel instance)
        {
            this._selected = instance;

            if (_orgService != null)
            {
                var url = _orgService.Url($"/Groups/{this._selected.Id}");
                this.NavManager.NavigateTo(url);
            }

            if (this._selected == null)
                return;

            await this.GetDetail(this._selected);
            _groupEditMode = false;
            _isNewGroup = false;
            RenderTabView();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns early, leaving _current untouched, for a model with GroupId 0 or when there is no
    /// service. Detail is fetched once per model and cached on it. Members are fetched only when
    /// UserList is null or empty, so a group with no members is queried again on every call. On any
    /// exception, _current is built from the list data alone and the exception is kept.
    /// </summary>
    private async Task GetDetail(GroupModel model)
    {
        _DetailLoadingException = null;

        if (model.Source.GroupId == 0)
            return;

        if (_orgService == null)
            return;

        try
        {
            if (model.Detail == null)
                model.Detail = await _orgService.Api.Group[model.Source.GroupId].DataAsync();

            // Copies the same fields as the SelectedGroupModel(GroupModel) constructor, written
            // out in place.
            _current = new SelectedGroupModel
            {
                SelectedItem = model,
                GroupId = model.Source.GroupId,
                GroupName = model.Source.GroupName,
                OrgId = model.Source.OrgId,
                OrgCode = model.Source.OrgCode,
                GroupDescription = model.Source.GroupDescription,
                UserList = model.UserList,
                GroupType = model.Source.GroupType
            };

            // GetUsersList queries the group held in _selected, not model. Every caller passes
            // _selected, which keeps the two the same group.
            if (model.UserList == null || model.UserList.Count == 0)
                model.UserList = await GetUsersList(_userQuery);

            // GetUsersList returns a new empty list when nothing is found, so after this line
            // UserList is an empty list rather than null.
            _current.UserList = model.UserList;
        }
        catch (Exception ex)
        {
            _DetailLoadingException = ex;
            _current = new SelectedGroupModel(model);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Loads groups in a single request of Options.MaxPageSize items, so only that first page
    /// appears. It rebuilds _groups with fresh GroupModel wrappers, which drops cached Detail and
    /// UserList. It then selects the group with groupId if one is given, or the first group
    /// otherwise, loads its detail, and rebuilds the tabs.
    /// </summary>
    private async Task GetGroupList(int? groupId = null)
    {
        var list = await this._orgService!.Api.Group.ListAsync(new GroupQueryDto()
        {
            PageSize = Options.MaxPageSize
        });

        // When the API returns no items, the list, the selection and the tabs are cleared.
        if (list.Items.Any())
        {
            _groups.Clear();

            foreach (var group in list.Items)
            {
                _groups.Add(new GroupModel()
                {
                    Source = group
                });
            }

            if (_groups.Any())
            {
                if (groupId != null)
                {
                    _selected = _groups.FirstOrDefault(n => n.Id == groupId);

                    if (_selected == null)
                    {
                        // Placeholder for a requested id that is not in the loaded page. For
                        // example, asking for 42 yields a model with GroupId 42 and default name
                        // fields. The method returns before RenderTabView and StateHasChanged, so
                        // the tabs keep their previous list.
                        _selected = new GroupModel()
                                        {
                                            Source = new GroupItemDto() { GroupId = groupId.Value },
                                            UserList = null!
                                        };
                        _current = new SelectedGroupModel(_selected);
                        _loading = false;
                        return;
                    }

                    await this.GetDetail(_selected);
                    // Rebuilt from _selected after GetDetail, so it carries the UserList that
                    // GetDetail just stored on the model.
                    _current = new SelectedGroupModel(_selected);
                }
                else
                {
                    // When no id is given, for example after a delete, the first remaining group
                    // becomes the selection.
                    _selected = _groups?.FirstOrDefault();

                    if (_selected != null)
                    {
                        await this.GetDetail(_selected);
                        _current = new SelectedGroupModel(_selected);
                    }
                }

                RenderTabView();
                StateHasChanged();
            }
            else
                _groups.Clear();

            _loading = false;
        }
        else
        {
            _groups.Clear();
            _selected = null;
            _current = new SelectedGroupModel();
            TabViews = [];
            _loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Maps the selected group's users, for the given page and filter, through ToUserViewModel.
    /// Only a non-empty result is written to _current.UserList. An empty result, a missing service
    /// or no selection returns a new empty list and leaves _current.UserList as it was.
    /// </summary>
    private async Task<List<UserViewModel>> GetUsersList(UserQueryDto userQuery)
    {
        if (_orgService != null && _selected != null)
        {
            var u = (await this._orgService.Api.Group[_selected.Id].Users.ListAsync(userQuery)).Items.Select(l => l.ToUserViewModel()).ToList();

            if (u.Any())
            {
                _current.UserList = u;
                return u;
            }
        }

        return new();
    }

    /// <summary>
    /// Async field validation for MudTextField, where null means valid and a string is the shown
    /// error. The name is trimmed for the query and counts as existing when the API reports a
    /// TotalCount above zero. For an existing group, matching its own current name
    /// case-insensitively passes, so keeping "Sales" as "sales" is accepted while renaming to
    /// another existing name is not. Any API exception lets the value pass.
    /// </summary>
    async Task<string?> IsDuplicatedGroupName(string groupName)
    {
        if (string.IsNullOrWhiteSpace(groupName)) return "Group Name is required!";

        try
        {
            if (_orgService != null)
            {
                bool isExistingName = (await _orgService.Api.Group.ListAsync(new GroupQueryDto() { GroupName = groupName.Trim() })).TotalCount > 0;

                if (!_isNewGroup && isExistingName)
                {
                    if (this._selected != null && this._selected.Source.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }

                return isExistingName ? "Group name already exists" : null;
            }
            else
            {
                return "Something wrong!";
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Toggles between read view and edit form and re-renders. In new-group mode it also reselects
    /// the first list group and rebuilds _current from it. It returns a completed true so that it
    /// fits AlsalioProcessButton's OnClick as well as the edit icon's callback.
    /// </summary>
    private Task<bool> OnSwitchEditMode()
    {
        this._groupEditMode = !this._groupEditMode;

        if (_isNewGroup)
        {
            this._selected = _groups.FirstOrDefault();
            this._current = new SelectedGroupModel(this._selected!);
        }
        this.StateHasChanged();
        return Task.FromResult(true);
    }

    /// <summary>
    /// Restores name, description and type from the list item whose id matches _current.GroupId,
    /// which discards form edits, and then toggles edit mode. When no list item matches, the edited
    /// values stay in _current.
    /// </summary>
    private Task<bool> OnCancelClick()
    {
        var gr = _groups.FirstOrDefault(gr => gr.Id == this._current.GroupId);
        if (gr != null)
        {
            this._current.GroupName = gr.Source.GroupName;
            this._current.GroupDescription = gr.Source.GroupDescription;
            this._current.GroupType = gr.Source.GroupType;
        }
        this.OnSwitchEditMode();
        return Task.FromResult(true);
    }

    /// <summary>
    /// Wired to the delete icon as an Action, so it runs as async void. After the confirmation
    /// dialog it sets _inProgress to disable the controls, clears any earlier error and deletes the
    /// group by _current.GroupId. Declining only clears _inProgress and re-renders.
    /// </summary>
    private async void OnGroupDelete()
    {
        if (this._orgService == null)
            return;

        if (await this.DialogService.ConfirmDelete())
        {
            this._inProgress = true;
            this._groupDeleteError = false;
            this.StateHasChanged();

            try
            {
                await this._orgService.Api.Group[this._current.GroupId].DeleteAsync();

                // Reloading without an id selects the first remaining group. If none remain,
                // GetGroupList clears the list, selection and tabs.
                await this.GetGroupList();
                this._inProgress = false;
                this.StateHasChanged();
            }
            catch (Exception)
            {
                // On failure the error flag is set and the list and buttons are enabled again.
                this._groupDeleteError = true;
                this._inProgress = false;
                this.StateHasChanged();
                return;
            }
        }
        else
        {
            this._inProgress = false;
            this.StateHasChanged();
        }
    }

    /// <summary>
    /// Validates the form first, which runs the FluentValidation hook and each field's own checks,
    /// including the duplicate name check. It then sends the trimmed name, the description and the
    /// type, creating when _isNewGroup is set and otherwise updating by _current.GroupId. It leaves
    /// edit mode and reloads the list with the returned id, so a newly created group ends up
    /// selected. True lets the Save button show its success text.
    /// </summary>
    private async Task<bool> OnUpdateGroup()
    {
        if (_orgService == null)
            return false;

        try
        {
            await this._mainForm!.Validate();

            if (!this._mainForm.IsValid)
                return false;

            // Only GroupName is trimmed; the description is sent exactly as typed.
            var dto = new GroupUpdateDto
            {
                GroupName = _current?.GroupName?.Trim(),
                Description = this._current?.GroupDescription,
                GroupType = this._current!.GroupType
            };

            if (_isNewGroup)
            {
                var newGroup = await _orgService.Api.Group.CreateAsync(dto);
                this._groupEditMode = false;
                await this.GetGroupList(newGroup.GroupId);
            }
            else
            {
                var updateGroup = await _orgService.Api.Group[_current!.GroupId].UpdateAsync(dto);
                this._groupEditMode = false;
                await this.GetGroupList(updateGroup.GroupId);
            }

            // Any exception returns false, and AlsalioProcessButton then treats the save as
            // unsuccessful; no error text is shown because ExceptionDetail is false.
            _isNewGroup = false;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Looks up the membership by listing the group's memberships filtered by user id and taking
    /// the first whose GroupId matches. For example, user 15 in membership 203 leads to deleting
    /// Membership[203], while no match gives 0 and nothing is deleted. The user list is then
    /// refetched and stored on both _current and _selected, and the tabs are rebuilt.
    /// </summary>
    private async Task DeleteMembership(int userId)
    {
        if (_orgService == null)
            return;
        
        var searchResult = await _orgService.Api.Group[_current.GroupId].Memberships.ListAsync(new MembershipQueryDto { UserId = userId });

        int membershipId = searchResult?.Items?.FirstOrDefault(gr => gr.GroupId == _current.GroupId)?.MembershipId ?? 0;

        if (membershipId > 0)
            await _orgService.Api.Membership[membershipId].DeleteAsync();

        // Rebuilt from _selected and then given a freshly fetched user list. When the last member
        // is removed, GetUsersList returns a new empty list, and that replaces the old list on
        // both objects.
        _current = new SelectedGroupModel(_selected!);
        _current.UserList = await GetUsersList(_userQuery);
        _selected!.UserList = _current.UserList;
        RenderTabView();
        StateHasChanged();                
    }

    /// <summary>
    /// Ignored while loading. Otherwise it moves to the id-less route, clears the selection, and
    /// starts an empty SelectedGroupModel, whose null SelectedItem makes IsAddMode true and Title
    /// "New Group". It then opens the form in new-group mode.
    /// </summary>
    private Task OnAddNewGroup()
    {
        if (this._loading)
            return Task.CompletedTask;

        if (this._orgService != null)
        {
            var url = _orgService.Url("/Groups");
            this.NavManager.NavigateTo(url);
        }

        this._current = new SelectedGroupModel();
        this._selected = null;
        this._groupEditMode = true;
        this._isNewGroup = true;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Wraps the page in AlsalioSecurePage, which requires Read on "/org/group" for OrgCode.
    /// Inside, a container holds the breadcrumb, the title and a paper with a two-column grid: the
    /// list takes 4 of 12 columns and the detail 8 of 12 from the lg breakpoint. Sequence numbers
    /// are fixed literals per call site, which Blazor's diffing needs, so keep them constant when
    /// editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/group");
        builder.AddComponentParameter(3, "Permission", PortalPermission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageBuilder =>
        {
            pageBuilder.OpenComponent<AlsalioContainer>(5);
            pageBuilder.AddComponentParameter(6, "Class", "pt-0");
            pageBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                containerBuilder.OpenComponent<AlsalioBreadCrumbAuto>(8);
                containerBuilder.CloseComponent();

                containerBuilder.OpenComponent<AlsalioPageTitle>(10);
                containerBuilder.AddComponentParameter(11, "Title", "Groups");
                containerBuilder.AddComponentParameter(12, "SubTitle", "");
                containerBuilder.CloseComponent();

                containerBuilder.OpenComponent<MudPaper>(14);
                containerBuilder.AddComponentParameter(15, "Class", "mt-6 px-6");
                containerBuilder.AddComponentParameter(16, "Width", "100%");
                containerBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.OpenComponent<MudGrid>(18);
                    paperBuilder.AddComponentParameter(19, "Spacing", 3);
                    paperBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(21);
                        gridBuilder.AddComponentParameter(22, "sm", 6);
                        gridBuilder.AddComponentParameter(23, "lg", 4);
                        gridBuilder.AddComponentParameter(24, "xl", 4);
                        gridBuilder.AddComponentParameter(25, "Style", "flex: 1;");
                        gridBuilder.AddAttribute(26, "ChildContent", (RenderFragment)BuildGroupList);
                        gridBuilder.CloseComponent();

                        gridBuilder.OpenComponent<MudItem>(51);
                        gridBuilder.AddComponentParameter(52, "sm", 6);
                        gridBuilder.AddComponentParameter(53, "lg", 8);
                        gridBuilder.AddComponentParameter(54, "xl", 8);
                        gridBuilder.AddComponentParameter(55, "Style", "flex: 1;");
                        gridBuilder.AddAttribute(56, "ChildContent", (RenderFragment)BuildGroupDetail);
                        gridBuilder.CloseComponent();
                    }));
                    paperBuilder.CloseComponent();
                }));
                containerBuilder.CloseComponent();
            }));
            pageBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Left panel. The add button shows only with create rights, and the search callback stores the
    /// text. Because each callback is created with this component as receiver, the component
    /// re-renders afterwards and _filteredGroups is recomputed. The list is disabled while a delete
    /// is in progress.
    /// </summary>
    private void BuildGroupList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioLeftPanelListView>(27);
        builder.AddComponentParameter(28, "Loading", _loading);
        builder.AddComponentParameter(29, "ShowButton", _canAddNewGroup);
        builder.AddComponentParameter(30, "ButtonTitle", "Add New Group");
        builder.AddComponentParameter(31, "OnButtonClick", EventCallback.Factory.Create(this, new Func<Task>(OnAddNewGroup)));
        builder.AddComponentParameter(32, "SearchText", _searchText);
        builder.AddComponentParameter(33, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => { _searchText = value; }));
        builder.AddAttribute(34, "ListTemplate", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenComponent<AlsalioSimpleList<GroupModel>>(35);
            listBuilder.AddComponentParameter(36, "SelectedValue", _selected);
            listBuilder.AddComponentParameter(37, "SelectedValueChanged", EventCallback.Factory.Create<GroupModel>(this, new Func<GroupModel, Task>(OnSelectedChanged)));
            listBuilder.AddComponentParameter(38, "ItemText", new Func<GroupModel, string>(item => item.Text));
            listBuilder.AddComponentParameter(39, "ItemList", _filteredGroups);
            listBuilder.AddComponentParameter(40, "Title", new Func<GroupModel, string>(item => item.Title));
            listBuilder.AddComponentParameter(41, "SubText", new Func<GroupModel, string>(item => item.SubText));
            listBuilder.AddComponentParameter(42, "ItemId", new Func<GroupModel, string>(item => item.Id.ToString()));
            listBuilder.AddComponentParameter(43, "Disable", _inProgress);
            listBuilder.AddAttribute(44, "AvatarTemplate", (RenderFragment<GroupModel>)(item => avatarBuilder =>
            {
                avatarBuilder.OpenComponent<MudAvatar>(45);
                avatarBuilder.AddComponentParameter(46, "Style", "margin-right:16px");
                avatarBuilder.AddComponentParameter(47, "Color", Color.Primary);
                avatarBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    // Avatar text is the first letter of the name in upper case, so "marketing"
                    // shows "M", and an empty name shows "N/A".
                    textBuilder.AddContent(49, item.Text.Length > 0 ? item.Text[0].ToString().ToUpper() : "N/A");
                }));
                avatarBuilder.CloseComponent();
            }));
            listBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Right panel in tab mode, sharing the loading flag with the list and rendering
    /// BuildGroupHeader as its full-width header.
    /// </summary>
    private void BuildGroupDetail(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioRightPanelDetailView>(57);
        builder.AddComponentParameter(58, "EnableHeader", true);
        builder.AddComponentParameter(59, "Loading", _loading);
        builder.AddComponentParameter(60, "Type", AlsalioRightPanelDetailView.DetailViewType.TabView);
        builder.AddComponentParameter(61, "TabList", TabViews);
        builder.AddAttribute(62, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<MudItem>(63);
            headerBuilder.AddComponentParameter(64, "Style", "width:100%");
            headerBuilder.AddAttribute(65, "ChildContent", (RenderFragment)BuildGroupHeader);
            headerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// In edit mode it renders a MudForm over _current and returns early. The form has a name field
    /// limited to 50 characters with the async duplicate check, a type select listing every
    /// GroupTypeEnum value by its description, and a description field limited to 150 characters,
    /// with Cancel shown only for existing groups. Otherwise it shows the name and description as a
    /// title, the delete and edit icons allowed by the rights flags, the delete error, and the
    /// group type line.
    /// </summary>
    private void BuildGroupHeader(RenderTreeBuilder builder)
    {
        if (_groupEditMode)
        {
            if (_isNewGroup)
            {
                builder.OpenComponent<AlsalioPageTitle>(66);
                builder.AddComponentParameter(67, "Title", _current.Title);
                builder.AddComponentParameter(68, "SubTitle", _current.GroupDescription);
                builder.CloseComponent();
            }

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "style", "display: flex; justify-content: space-between; padding: 0px 0;");
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "style", "width:80%");
            builder.OpenComponent<MudForm>(73);
            builder.AddComponentParameter(74, "Model", _current);
            // MudForm calls ValidateValue with the model and the name of the property each field
            // reports through its For expression.
            builder.AddComponentParameter(75, "Validation", _validationRules.ValidateValue);
            builder.AddComponentParameter(76, "ValidationDelay", 0);
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<MudTextField<string>>(78);
                formBuilder.AddComponentParameter(79, "Label", "Group Name");
                formBuilder.AddComponentParameter(80, "Margin", Margin.Dense);
                formBuilder.AddComponentParameter(81, "Variant", Variant.Outlined);
                formBuilder.AddComponentParameter(82, "Class", "my-6");
                formBuilder.AddComponentParameter(83, "For", (Expression<Func<string>>)(() => _current.GroupName));
                formBuilder.AddComponentParameter(84, "Immediate", true);
                formBuilder.AddComponentParameter(85, "MaxLength", 50);
                formBuilder.AddComponentParameter(86, "Validation", new Func<string, Task<string?>>(IsDuplicatedGroupName));
                formBuilder.AddComponentParameter(87, "Required", true);
                formBuilder.AddComponentParameter(88, "Value", _current.GroupName);
                formBuilder.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _current.GroupName = value; }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudSelect<GroupTypeEnum?>>(91);
                formBuilder.AddComponentParameter(92, "Label", "Group Type");
                formBuilder.AddComponentParameter(93, "Variant", Variant.Outlined);
                formBuilder.AddComponentParameter(94, "Margin", Margin.Dense);
                formBuilder.AddComponentParameter(95, "AnchorOrigin", Origin.BottomCenter);
                formBuilder.AddComponentParameter(96, "Value", _current.GroupType);
                formBuilder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<GroupTypeEnum?>(this, value => { _current.GroupType = value; }));
                formBuilder.AddAttribute(98, "ChildContent", (RenderFragment)(selectBuilder =>
                {
                    foreach (GroupTypeEnum groupType in Enum.GetValues(typeof(GroupTypeEnum)))
                    {
                        selectBuilder.OpenComponent<MudSelectItem<GroupTypeEnum?>>(99);
                        selectBuilder.AddComponentParameter(100, "Value", groupType);
                        selectBuilder.AddAttribute(101, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.AddContent(102, groupType.GetDescription());
                        }));
                        selectBuilder.CloseComponent();
                    }
                }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudTextField<string>>(104);
                formBuilder.AddComponentParameter(105, "Label", "Group Description");
                formBuilder.AddComponentParameter(106, "Margin", Margin.Dense);
                formBuilder.AddComponentParameter(107, "Variant", Variant.Outlined);
                formBuilder.AddComponentParameter(108, "Class", "my-6");
                formBuilder.AddComponentParameter(109, "For", (Expression<Func<string>>)(() => _current.GroupDescription));
                formBuilder.AddComponentParameter(110, "Immediate", true);
                formBuilder.AddComponentParameter(111, "MaxLength", 150);
                formBuilder.AddComponentParameter(112, "Value", _current.GroupDescription);
                formBuilder.AddComponentParameter(113, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _current.GroupDescription = value; }));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudStack>(115);
                formBuilder.AddComponentParameter(116, "Row", true);
                formBuilder.AddAttribute(117, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    if (!_isNewGroup)
                    {
                        stackBuilder.OpenComponent<AlsalioProcessButton>(118);
                        stackBuilder.AddComponentParameter(119, "ExceptionDetail", false);
                        stackBuilder.AddComponentParameter(120, "Text", "Cancel");
                        stackBuilder.AddComponentParameter(121, "Color", Color.Secondary);
                        stackBuilder.AddComponentParameter(122, "OnClick", new Func<Task<bool>>(OnCancelClick));
                        stackBuilder.CloseComponent();
                    }

                    stackBuilder.OpenComponent<AlsalioProcessButton>(123);
                    stackBuilder.AddComponentParameter(124, "ExceptionDetail", false);
                    stackBuilder.AddComponentParameter(125, "Text", "Save");
                    stackBuilder.AddComponentParameter(126, "Color", Color.Primary);
                    stackBuilder.AddComponentParameter(127, "OnClick", new Func<Task<bool>>(OnUpdateGroup));
                    stackBuilder.AddComponentParameter(128, "Success", "Saved successfully");
                    stackBuilder.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }));
            // Stores the MudForm instance in _mainForm so that OnUpdateGroup can call Validate and
            // read IsValid.
            builder.AddComponentReferenceCapture(129, value => _mainForm = (MudForm)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<AlsalioPageTitle>(130);
        builder.AddComponentParameter(131, "ChangePageTitle", false);
        builder.AddComponentParameter(132, "Title", _current.GroupName);
        builder.AddComponentParameter(133, "SubTitle", _current.GroupDescription);
        builder.AddAttribute(134, "TitleRightContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudStack>(135);
            titleBuilder.AddAttribute(136, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenElement(137, "div");
                stackBuilder.AddAttribute(138, "style", "display:flex; justify-content:end");

                if (_canDeleteGroup)
                {
                    stackBuilder.OpenComponent<MudIconButton>(139);
                    stackBuilder.AddComponentParameter(140, "Disabled", _inProgress);
                    stackBuilder.AddComponentParameter(141, "Class", "mr-3");
                    stackBuilder.AddComponentParameter(142, "Icon", Icons.Material.Filled.Delete);
                    stackBuilder.AddComponentParameter(143, "Size", Size.Small);
                    stackBuilder.AddComponentParameter(144, "Color", Color.Error);
                    stackBuilder.AddComponentParameter(145, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnGroupDelete)));
                    stackBuilder.CloseComponent();
                }

                if (_canEditGroup)
                {
                    stackBuilder.OpenComponent<MudIconButton>(146);
                    stackBuilder.AddComponentParameter(147, "Disabled", _inProgress);
                    stackBuilder.AddComponentParameter(148, "Icon", Icons.Material.Filled.Edit);
                    stackBuilder.AddComponentParameter(149, "Size", Size.Small);
                    stackBuilder.AddComponentParameter(150, "Color", Color.Primary);
                    stackBuilder.AddComponentParameter(151, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnSwitchEditMode)));
                    stackBuilder.CloseComponent();
                }

                stackBuilder.CloseElement();

                stackBuilder.OpenComponent<AlsalioErrorMessage>(153);
                stackBuilder.AddComponentParameter(154, "Message", "Error deleting the group");
                stackBuilder.AddComponentParameter(155, "Size", AlsalioErrorMessage.ErrorSize.Small);
                stackBuilder.AddComponentParameter(156, "Visible", _groupDeleteError);
                stackBuilder.CloseComponent();
            }));
            titleBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<AlsalioText>(158);
        builder.AddComponentParameter(159, "Typo", Typo.body2);
        builder.AddComponentParameter(160, "FontWeight", TextFontWeight.SemiBold);
        builder.AddComponentParameter(161, "ThemeColor", this.Theme?.PaletteLight.TextSecondary);
        builder.AddAttribute(162, "ChildContent", (RenderFragment)(textBuilder =>
        {
            // Shows the type's description, or nothing when the group has no type.
            textBuilder.AddContent(163, _current.GroupType?.GetDescription() ?? string.Empty);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared member query for page 1 with Options.MaxPageSize items, used by GetDetail and
    /// DeleteMembership, so only the first page of members is loaded.
    /// </summary>
    public UserQueryDto _userQuery = new()
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize
    };

    /// <summary>
    /// List item wrapping a GroupItemDto from the list endpoint, with Id, Text, Title and SubText
    /// all read from Source; Text and Title are both the group name. Detail and UserList are caches
    /// filled by GetDetail and stay null until then, despite their non-nullable declarations.
    /// </summary>
    public class GroupModel
    {
        public GroupDataDto Detail { get; set; } = null!;

        public int Id => Source.GroupId;

        public string Text => Source.GroupName;

        public string Title => Source.GroupName;

        public string SubText => Source.GroupDescription;

        public List<UserViewModel> UserList { get; set; } = null!;

        public GroupItemDto Source { get; set; } = new GroupItemDto();
    }

    /// <summary>
    /// Its single rule requires Title to be non-empty and at most 128 characters. Title comes from
    /// SelectedItem or the "New Group" text, not from the edited GroupName.
    /// </summary>
    public class GroupModelValidator : FluentValidation.AbstractValidator<SelectedGroupModel>
    {
        public GroupModelValidator()
        {
            RuleFor(x => x.Title).NotEmpty().MaximumLength(128);
        }

        /// <summary>
        /// Matches MudForm's Validation delegate shape. IncludeProperties runs only the rules for
        /// the named property, so a call for "GroupName" skips the Title rule and returns an empty
        /// array. The model argument is cast to SelectedGroupModel, which holds because the form's
        /// Model is _current.
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
        {
            var result = await ValidateAsync(FluentValidation.ValidationContext<SelectedGroupModel>.CreateWithOptions((SelectedGroupModel)model, x => x.IncludeProperties(propertyName)));
            if (result.IsValid)
                return Array.Empty<string>();
            return result.Errors.Select(e => e.ErrorMessage);
        };
    }

    /// <summary>
    /// Editable copy of a group that the form binds to. The parameterless constructor leaves
    /// SelectedItem null, which is add mode, with an empty user list. The copying constructor takes
    /// the fields from Source and shares the model's UserList object rather than copying its items.
    /// </summary>
    public class SelectedGroupModel
    {
        private TimeZoneInfo localZone = TimeZoneInfo.Local;

        public SelectedGroupModel()
        {
            SelectedItem = null!;
            UserList = new();
        }

        public SelectedGroupModel(GroupModel model)
        {
            this.SelectedItem = model;
            this.GroupId = model.Source.GroupId;
            this.GroupName = model.Source.GroupName;
            this.OrgId = model.Source.OrgId;
            this.OrgCode = model.Source.OrgCode;
            this.GroupDescription = model.Source.GroupDescription;
            this.UserList = model.UserList;
            this.GroupType = model.Source.GroupType;
        }

        public GroupModel SelectedItem { get; set; } = null!;

        public int GroupId { get; set; }

        public string GroupName { get; set; } = null!;

        public int OrgId { get; set; }

        public string OrgCode { get; set; } = null!;

        public string GroupDescription { get; set; } = null!;

        public GroupTypeEnum? GroupType { get; set; }

        public bool IsAddMode => this.SelectedItem == null;

        public List<UserViewModel>? UserList { get; set; }
       
        /// <summary>
        /// Add mode shows "New Group"; otherwise this is the selected item's name as loaded,
        /// unaffected by edits to GroupName.
        /// </summary>
        public string Title => IsAddMode ? "New Group" : SelectedItem.Title;

        /// <summary>
        /// Reads SelectedItem directly with no add-mode branch, so it needs a selected item.
        /// </summary>
        public string SubTitle => SelectedItem.SubText;
    }

    /// <summary>
    /// Pairs a display string with a GroupTypeEnum value, and ToString returns that string so that
    /// text-based controls display it.
    /// </summary>
    public class GroupTypeOption
    {
        public string GroupType { get; set; } = string.Empty;

        public GroupTypeEnum GroupTypeEnum { get; set; }
        public override string ToString() => this.GroupType;
    }
}
