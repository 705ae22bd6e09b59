/*
 * Shows and edits the resource grants of one group as a server-paged table, built by hand in
 * BuildRenderTree inside an AlsalioSecurePage that is given the resource /org/group and Read
 * permission. OnInitializedAsync awaits the cascading OrgService, then sets up the header tool
 * button, the table parameters and the shared query object, and makes the table read-only unless
 * write access on /org/group is allowed. The table fetches each page through
 * GetGrantListDataAsync. A row edit takes a snapshot in preview, and its commit validates and
 * sends only the permission flags, restoring the snapshot if anything throws. The access-type
 * dropdown and the per-permission checkboxes are kept in step by mapping flags to access types and
 * back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.UI.AlsalioTable;
using BraroLio.Portal.Client.Components.UI.AlsalioTable.TableHeader;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.ViewModel;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Grant;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Client.Pages.Admin.Groups.Permission.AddGrantsOverlay;
using static BraroLio.Portal.Client.Pages.Admin.Groups.Groups;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.Permission;

using Permission = BraroLio.Portal.Model.Permission;

[Authorize]
public class GroupPermissionAllocation : MenuPageComponentBase
{
    /// <summary>
    /// Last search text typed into the table; it is the source both for the query object's Search
    /// and for the search chip.
    /// </summary>
    private string GrantSearchString = string.Empty;
    /// <summary>
    /// Holds at most one item, the search chip, because UpdateGrantQueryItems clears the list
    /// before adding.
    /// </summary>
    private readonly List<QueryItemViewModel> GrantQueryItems = new List<QueryItemViewModel>();

    [Inject]
    public ISnackbar SnackBar { get; set; } = default!;

    [Inject]
    public IDialogService DialogService { get; set; } = default!;

    [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; } = default!;

    [Parameter] public SelectedGroupModel? GroupData1 { get; set; }
    [Parameter] public int GroupId { get; set; }

    #region GrantTable

    private AlsalioTable<GrantViewModel, GrantQueryDto> _grantTableRef = default!;

    private AlsalioTableHeaderparams _grantTableHeaderParams = default!;
    private const string ToolButtonAddNewGrants = "Resources";
    private AlsalioTableParameters<GrantViewModel, GrantQueryDto> _grantTableParams = default!;
    private List<GrantViewModel> Grants = new List<GrantViewModel>();

    /// <summary>
    /// The same instance is handed to the table as QueryParams and is then only mutated, so the
    /// table sees search changes without getting a new object.
    /// </summary>
    private GrantQueryDto _grantQueryParams = null!;
    private readonly AlsalioTable<GrantViewModel, GrantQueryDto> GrantTableRef = default!;

    /// <summary>
    /// Header labels in display order; the last five must line up with PermissionColumns, which the
    /// row templates render after the Resource and Access type cells.
    /// </summary>
    private static readonly string[] GrantTableColumns =
        { "Resource", "Access type", "Read", "Write", "Create", "Delete", "Execute" };

    /// <summary>
    /// Drives one checkbox cell per entry in both row templates, so the order here is the column
    /// order.
    /// </summary>
    private static readonly (string Label, Permission Permission)[] PermissionColumns =
    {
        ("Read", Permission.Read),
        ("Write", Permission.Write),
        ("Create", Permission.Create),
        ("Delete", Permission.Delete),
        ("Execute", Permission.Execute)
    };

    /// <summary>
    /// Dropdown entries in the edit row; Custom is listed, but picking it goes to the default
    /// branch of OnChangeAccessType.
    /// </summary>
    private static readonly (string Text, AccessType AccessType)[] AccessTypeOptions =
    {
        ("None", AccessType.None),
        ("All", AccessType.All),
        ("CRUD", AccessType.CRUD),
        ("Read only", AccessType.ReadOnly),
        ("Custom", AccessType.Custom)
    };

    #endregion

    /// <summary>
    /// Snapshot of the edited row's Permission and AccessType, taken by RowEditPreview; until a
    /// preview runs it is unset, so cancel and a failed commit depend on preview running first.
    /// </summary>
    GrantViewModel itemBeforeEdit = default!;

    private OrgService _orgService = default!;

    protected override async Task OnInitializedAsync()
    {
        // Without the cascading provider, setup stops here and the table, header and query
        // parameters stay unset.
        if (OrgServiceProvider == null) return;

        _orgService = await OrgServiceProvider;

        _grantTableHeaderParams = new AlsalioTableHeaderparams
        {
            IsSearchEnabled = true,
            ToolItems = new List<AlsalioTableToolItem>
            {
                new AlsalioTableToolItem
                {
                    Color = Color.Info,
                    Name = ToolButtonAddNewGrants,
                    ToolTip = "Add Resources to Group " + GroupData1?.GroupName,
                    Icon = @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z""/>",
                    Permission = new AlsalioPermissionParameter
                    {
                        Permission = Permission.Write,
                        Resource = "/org/group"
                    }
                }
            }
        };

        // The boolean result becomes IsReadOnly below, so a user without write access gets a table
        // whose rows cannot be edited.
        var allowedAccessGrant = await _orgService.AllowedAccess("/org/group", Permission.Write, true);

        // Hooks the paging callback and the three row-edit actions into the table; the commit
        // lambda awaits RowEditCommit so its exceptions are handled inside that method.
        _grantTableParams = new AlsalioTableParameters<GrantViewModel, GrantQueryDto>
        {
            CanCancelEdit = true,
            Data =
            {
                ServerDataApiAsync = GetGrantListDataAsync
            },
            Styles = { TableItemStyle = "box-shadow: none" },
            Action = new PortalTableActions<GrantViewModel>
            {
                RowEditPreview = RowEditPreview,
                RowEditCancel = RowEditCancel,
                RowEditCommit = async (obj) => { await RowEditCommit(obj); }
            },
            IsReadOnly = !allowedAccessGrant
        };

        // An empty search makes the first load unfiltered.
        _grantQueryParams = new GrantQueryDto { Search = string.Empty };

        await base.OnInitializedAsync();
    }


    private async Task RowEditCommit(object obj)
    {
        var grantView = obj as GrantViewModel;
        // Recomputes the access type from the checkbox flags before saving, so after a custom edit
        // that happens to equal Read|Write|Create|Delete the row shows CRUD.
        grantView.AccessType = GetAccessType(grantView.Permission);
        // Only the permission flags are sent; the other grant fields are left as they are on the
        // server.
        var updateDto = new GrantUpdateDto { Permission = grantView.Permission };
        try
        {
            // Validation runs before the update call, so if it throws the update is never sent and
            // the catch below reverts the row.
            await ValidationHelper.ValidateDto(updateDto, new GrantUpdateDtoValidator(), true);
            await PortalService.Org[AlsalioPortalService.OrgCode].Grant[grantView.GrantId].UpdateAsync(updateDto);
            ShowSnackBar("Permission update success", Severity.Normal);
        }
        catch (Exception e)
        {
            ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error);
            // Puts back the snapshot from RowEditPreview, so the row shows its pre-edit values
            // again instead of the failed change; StateHasChanged then redraws it.
            RowEditCancel(grantView);
            StateHasChanged();
        }
    }

    /// <summary>
    /// Restores both fields from itemBeforeEdit; commit also calls this when saving fails.
    /// </summary>
    private void RowEditCancel(object obj)
    {
        (obj as GrantViewModel).Permission = itemBeforeEdit.Permission;
        (obj as GrantViewModel).AccessType = itemBeforeEdit.AccessType;
    }

    private void RowEditPreview(object obj)
    {
        var grantView = obj as GrantViewModel;
        // Copies only the two editable fields into a new object, because the live row object is
        // changed in place while editing.
        itemBeforeEdit = new GrantViewModel { Permission = grantView.Permission, AccessType = grantView.AccessType };
    }

    /// <summary>
    /// Delegates to the Granted extension for a single flag; both row templates use it to decide
    /// the checked state of each permission checkbox.
    /// </summary>
    private bool HavePermission(Permission currentPermission, Permission permission)
    {
        if (currentPermission.Granted(permission))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnChangePermission(bool? isChecked, Permission permission, GrantViewModel currentObj)
    {
        // A null checkbox value is treated as unchecked, so it removes the permission.
        if (isChecked != null && (bool)isChecked)
        {
            currentObj.Permission =
                currentObj.Permission.Grant(permission); //user clicked on a checkbox to add a permission
        }
        else
        {
            currentObj.Permission =
                currentObj.Permission.Deny(permission); //user clicked on a checkbox to remove a permission 
        }
    }

    /// <summary>
    /// Turns the stored access type into the row label; any value not listed, including Custom,
    /// shows as Custom.
    /// </summary>
    private string GetAccessTypeText(AccessType accessType)
    {
        switch (accessType)
        {
            case AccessType.None:
                return "None";
            case AccessType.ReadOnly:
                return "Read only";
            case AccessType.CRUD:
                return "CRUD";
            case AccessType.All:
                return "All";
            default:
                return "Custom";
        }
    }

    /// <summary>
    /// Matches the whole flag set exactly, not bit by bit: Read alone gives ReadOnly,
    /// Read|Write|Create|Delete gives CRUD, adding Execute gives All, and a set such as
    /// Read|Execute falls to Custom.
    /// </summary>
    private AccessType GetAccessType(Permission permission)
    {
        switch (permission)
        {
            case Permission.None:
                return AccessType.None;
            case Permission.Read:
                return AccessType.ReadOnly;
            case Permission.Create | Permission.Read | Permission.Write | Permission.Delete:
                return AccessType.CRUD;
            case Permission.Create | Permission.Read | Permission.Write | Permission.Delete | Permission.Execute:
                return AccessType.All;
            default:
                return AccessType.Custom;
        }
    }

    /// <summary>
    /// The inverse of GetAccessType for the preset types; it overwrites the row's flags, discarding
    /// any custom checkbox choices.
    /// </summary>
    private void OnChangeAccessType(AccessType accessType, GrantViewModel grantViewModel)
    {
        grantViewModel.AccessType = accessType;
        switch (accessType)
        {
            case AccessType.None:
                grantViewModel.Permission = Permission.None;
                break;
            case AccessType.ReadOnly:
                grantViewModel.Permission = Permission.Read;
                break;
            case AccessType.CRUD:
                grantViewModel.Permission = Permission.Create | Permission.Read | Permission.Write | Permission.Delete;
                break;
            case AccessType.All:
                grantViewModel.Permission = Permission.Create | Permission.Read | Permission.Write | Permission.Delete |
                                            Permission.Execute;
                break;

            // Custom lands here and clears all flags to None; since the checkboxes are enabled
            // only for Custom, the user then ticks permissions one by one from an empty set.
            default:
                grantViewModel.Permission = Permission.None;
                break;
        }
    }

    private async Task<TableData<GrantViewModel>> GetGrantListDataAsync(TableState state,
        GrantQueryDto queryDto = null)
    {
        try
        {
            // A GroupId from GroupData1 takes priority over the GroupId parameter, and the result
            // is stored back because the add-grants dialog reads it too.
            GroupId = GroupData1?.GroupId ?? GroupId;

            // MudBlazor's TableState.Page is zero-based while the request is one-based, so table
            // page 0 is sent as PageNum 1.
            var serverDataResult = await PortalService.Org[AlsalioPortalService.OrgCode].Group[GroupId].Grants.ListAsync(
                new GrantQueryDto
                {
                    PageNum = state.Page + 1,
                    PageSize = state.PageSize,
                    Search = queryDto?.Search ?? string.Empty
                });

            // Replaces Grants with only the current page, so the ExistingGrantIds passed to the
            // add dialog cover this page and no others.
            Grants = serverDataResult.Items.Select(grantItem => new GrantViewModel
            {
                ResourceName = grantItem.ResourceName,
                Clear = grantItem.Clear,
                Deny = grantItem.Deny,
                ExpiryDateTime = grantItem.ExpiresDateTimeUtc.ToLocalTime(),
                GrantId = grantItem.GrantId,
                OrgId = grantItem.OrgId,
                Permission = grantItem.Permission,
                ResourceId = grantItem.ResourceId,
                GroupId = grantItem.GroupId,
                AccessType = GetAccessType(grantItem.Permission)
            }).ToList();

            // TotalItems comes from the server's total count, not from the page size, so the pager
            // can show every page.
            return new TableData<GrantViewModel>() { Items = Grants, TotalItems = serverDataResult.TotalCount };
        }
        catch (Exception _)
        {
            ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error);
        }

        // Reached only after an exception; an empty TableData leaves the table with no rows while
        // the snackbar reports the error.
        return new TableData<GrantViewModel>();
    }

    /// <summary>
    /// Wired to the table's SearchStringChanged; it keeps the text, the chip and the shared query
    /// object in step.
    /// </summary>
    private void GrantSearchStringChanged(string text)
    {
        GrantSearchString = text;
        UpdateGrantQueryParamsToCurrentState();
    }

    private void UpdateGrantQueryParamsToCurrentState()
    {
        UpdateGrantQueryParams(new GrantQueryDto
        {
            Search = GrantSearchString,
        });
    }

    private void UpdateGrantQueryParams(GrantQueryDto queryDto)
    {
        // Guards calls that arrive before OnInitializedAsync has created the query object.
        if (_grantQueryParams == null) return;
        UpdateGrantQueryItems(queryDto);
        _grantQueryParams.Search = queryDto.Search;
    }

    private void UpdateGrantQueryItems(GrantQueryDto queryDto)
    {
        GrantQueryItems.Clear();

        GrantQueryItems.Add(new QueryItemViewModel
        {
            Value = queryDto.Search,
            Type = nameof(queryDto.Search)
        });
    }

    private void OnGrantQueryItemClosed(MudChip<string> chip)
    {
        // Only the search chip exists, so closing it clears the stored text and the table's search
        // box, then the data is reloaded without the filter.
        if (chip.Value == nameof(GrantQueryDto.Search))
        {
            GrantSearchStringChanged(string.Empty);
            _grantTableRef?.UpdateSearchString(string.Empty);
        }

        UpdateGrantQueryParamsToCurrentState();
        _grantTableRef?.ReloadServerData();
    }


    private async Task DeleteGrant(int grantId)
    {
        try
        {
            // After a successful delete the current page is fetched again, so the removed grant
            // leaves the table.
            await PortalService.Org[AlsalioPortalService.OrgCode].Grant[grantId].DeleteAsync();
            _grantTableRef?.ReloadServerData();
            StateHasChanged();
        }
        catch (Exception _)
        {
            ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error);
        }
    }

    private async Task OnGrantToolButtonClick(string toolButtonName)
    {
        if (string.IsNullOrEmpty(toolButtonName)) return;
        // Only the button named by ToolButtonAddNewGrants is handled; any other name is ignored.
        if (toolButtonName == ToolButtonAddNewGrants) await ShowAddNewGrantDialog();
    }

    private async Task ShowAddNewGrantDialog()
    {
        // The dialog gets this group, the org code and the grant ids on the current page.
        var dialog = DialogService?.Show<AddGrantsOverlay>(null, new DialogParameters
        {
            {"GroupId", GroupId},
            {"OrgCode", AlsalioPortalService.OrgCode},
            {"GroupName", GroupData1?.GroupName},
            {"ExistingGrantIds", Grants.Select(us => us.GrantId).ToList()},
        }, new DialogOptions()
        {
            MaxWidth = MaxWidth.Medium,
            FullWidth = false,
            NoHeader = true
        });

        var result = await dialog.Result;

        // The table reloads only when the dialog returns a non-null result of true.
        if (result.Data != null && (bool)result.Data) _grantTableRef.ReloadServerData();
    }

    private void ShowSnackBar(string message, Severity type,
        string position = "mud-snackbar-location-top-center")
    {
        if (SnackBar is not null)
        {
            // Clearing first means a new message replaces any that are still showing.
            SnackBar.Clear();
            SnackBar.Configuration.PositionClass = position;
            SnackBar.Add(message, type);
        }

        // Runs even when no snackbar is injected, so the caller's state changes still render.
        StateHasChanged();
    }

    private string GetPaddingForResourceTitle(string resourceName)
    {
        // Indents by 20px for each slash after the first: /org/group has two slashes and gets
        // 20px, /org gets 0px, and a name without a slash gives -20px.
        var padding = (resourceName.Count(s => s == '/') - 1) * 20;
        return $"padding-left: {padding}px";
    }

    /// <summary>
    /// Sequence numbers are fixed constants, as Blazor's render-tree diffing needs; the nested
    /// fragments use their own ranges so each position keeps one number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/group");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderGrantTable);
        builder.CloseComponent();
    }

    private void RenderGrantTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioTable<GrantViewModel, GrantQueryDto>>(5);
        builder.AddComponentParameter(6, "HeaderParams", _grantTableHeaderParams);
        builder.AddComponentParameter(7, "TableParams", _grantTableParams);
        builder.AddComponentParameter(8, "QueryParams", _grantQueryParams);
        builder.AddComponentParameter(9, "EditTrigger", TableEditTrigger.RowClick);
        builder.AddComponentParameter(10, "SearchStringChanged",
            EventCallback.Factory.Create<string>(this, GrantSearchStringChanged));
        builder.AddComponentParameter(11, "ToolButtonClick",
            EventCallback.Factory.Create<string>(this, OnGrantToolButtonClick));
        builder.AddComponentParameter(12, "Dense", true);
        builder.AddComponentParameter(13, "Title", "Add resources to group");
        builder.AddAttribute(14, "QueryItems", (RenderFragment)RenderGrantQueryItems);
        builder.AddAttribute(22, "HeaderContent", (RenderFragment)RenderGrantTableHeader);
        builder.AddAttribute(50, "RowTemplate", (RenderFragment<GrantViewModel>)GrantRowTemplate);
        builder.AddAttribute(99, "RowEditingTemplate", (RenderFragment<GrantViewModel>)GrantRowEditingTemplate);
        // Captures the live table instance, so search reset and reload can call it; it is null
        // until the first render completes.
        builder.AddComponentReferenceCapture(181,
            value => _grantTableRef = (AlsalioTable<GrantViewModel, GrantQueryDto>)value);
        builder.CloseComponent();
    }

    private void RenderGrantQueryItems(RenderTreeBuilder builder)
    {
        foreach (var item in GrantQueryItems)
        {
            // An empty or blank search produces no chip, so clearing the search removes the chip
            // on the next render.
            if (string.IsNullOrWhiteSpace(item.Value)) continue;

            builder.OpenComponent<MudChip<string>>(15);
            builder.AddComponentParameter(16, "Variant", Variant.Outlined);
            builder.AddComponentParameter(17, "Value", item.Type);
            builder.AddComponentParameter(18, "Text", item.Value);
            builder.AddComponentParameter(19, "OnClose",
                EventCallback.Factory.Create<MudChip<string>>(this, OnGrantQueryItemClosed));
            builder.AddAttribute(20, "ChildContent",
                (RenderFragment)(chipBuilder => chipBuilder.AddContent(21, item.Value)));
            builder.CloseComponent();
        }
    }

    private void RenderGrantTableHeader(RenderTreeBuilder builder)
    {
        foreach (var column in GrantTableColumns)
        {
            builder.OpenComponent<MudTh>(23);
            builder.AddAttribute(24, "ChildContent",
                (RenderFragment)(cellBuilder => cellBuilder.AddContent(25, column)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Shared by both row templates; containerClass adds d-flex in edit mode and is null in display
    /// mode.
    /// </summary>
    private void RenderResourceCell(RenderTreeBuilder builder, GrantViewModel grantViewModel, string? containerClass)
    {
        builder.OpenComponent<MudTd>(51);
        builder.AddComponentParameter(52, "DataLabel", "Name");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenElement(54, "div");
            cellBuilder.AddAttribute(55, "class", containerClass);
            cellBuilder.OpenElement(56, "div");
            cellBuilder.AddAttribute(57, "style", GetPaddingForResourceTitle(grantViewModel.ResourceName));
            cellBuilder.OpenElement(58, "div");
            cellBuilder.AddContent(59, grantViewModel.ResourceName);
            cellBuilder.CloseElement();
            cellBuilder.CloseElement();
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Display-mode row: the access type label plus one always-disabled checkbox per permission,
    /// showing only whether each flag is granted.
    /// </summary>
    private RenderFragment GrantRowTemplate(GrantViewModel grantViewModel) => builder =>
    {
        RenderResourceCell(builder, grantViewModel, null);

        builder.OpenComponent<MudTd>(60);
        builder.AddComponentParameter(61, "DataLabel", "Access type");
        builder.AddAttribute(62, "ChildContent",
            (RenderFragment)(cellBuilder => cellBuilder.AddContent(63, GetAccessTypeText(grantViewModel.AccessType))));
        builder.CloseComponent();

        foreach (var (label, permission) in PermissionColumns)
        {
            builder.OpenComponent<MudTd>(65);
            builder.AddComponentParameter(66, "DataLabel", label);
            builder.AddAttribute(67, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudCheckBox<bool>>(68);
                cellBuilder.AddComponentParameter(69, "Disabled", true);
                cellBuilder.AddComponentParameter(70, "Value", HavePermission(grantViewModel.Permission, permission));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    };

    /// <summary>
    /// Edit-mode row: the dropdown rewrites the flags through OnChangeAccessType, while the
    /// checkboxes can be changed only when the access type is Custom.
    /// </summary>
    private RenderFragment GrantRowEditingTemplate(GrantViewModel grantViewModel) => builder =>
    {
        RenderResourceCell(builder, grantViewModel, "d-flex");

        builder.OpenComponent<MudTd>(110);
        builder.AddComponentParameter(111, "DataLabel", "Access type");
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudSelect<AccessType>>(113);
            cellBuilder.AddComponentParameter(114, "ValueChanged",
                EventCallback.Factory.Create<AccessType>(this,
                    accessType => OnChangeAccessType(accessType, grantViewModel)));
            cellBuilder.AddComponentParameter(115, "Value", grantViewModel.AccessType);
            cellBuilder.AddAttribute(116, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                foreach (var (text, accessType) in AccessTypeOptions)
                {
                    selectBuilder.OpenComponent<MudSelectItem<AccessType>>(117);
                    selectBuilder.AddComponentParameter(118, "Value", accessType);
                    selectBuilder.AddAttribute(119, "ChildContent",
                        (RenderFragment)(itemBuilder => itemBuilder.AddContent(120, text)));
                    selectBuilder.CloseComponent();
                }
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        foreach (var (label, permission) in PermissionColumns)
        {
            builder.OpenComponent<MudTd>(142);
            builder.AddComponentParameter(143, "DataLabel", label);
            builder.AddAttribute(144, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<MudCheckBox<bool>>(145);
                // Preset access types lock the checkboxes so the flags cannot drift away from the
                // chosen preset.
                cellBuilder.AddComponentParameter(146, "Disabled", grantViewModel.AccessType != AccessType.Custom);
                cellBuilder.AddComponentParameter(147, "ValueChanged",
                    EventCallback.Factory.Create<bool>(this,
                        isChecked => OnChangePermission(isChecked, permission, grantViewModel)));
                // The checked state is read again from the flags on each render, so a dropdown
                // change is reflected in the boxes.
                cellBuilder.AddComponentParameter(148, "Value", HavePermission(grantViewModel.Permission, permission));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    };
}
