/*
 * Shows the groups granted on a selected resource in a grid and lets the user search them, add a
 * group through a dialog, change a group's permission inline and delete a grant. The markup is
 * built by hand with RenderTreeBuilder: a paper and grid shell wraps BuildContent, which holds the
 * toolbar, a progress strip, the grid and a status area. Rows come from GroupGrantList. After a
 * search, add or delete, the parent's OnFetchGrants callback reloads the list and the result
 * replaces GroupGrantList locally. The flags _loading, _gridProcessing, _isSuccess and
 * _errorMessage decide what is disabled and which status shows. Add, delete and permission updates
 * do nothing until OnInitializedAsync has resolved the cascaded OrgService.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Severity = MudBlazor.Severity;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.ViewModel.Grant;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Resources;

[Authorize]
public class GroupsForResources : ComponentBase
{
    [Inject] private AlsalioPortalService PortalService { get; set; }
    [Inject] public IDialogService DialogService { get; set; }
    /// <summary>
    /// Awaited once in OnInitializedAsync; the resolved service is kept in _orgService for API
    /// calls and access checks.
    /// </summary>
    [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; } = default!;
    [Parameter] public required List<GrantViewModel> GroupGrantList { get; set; }
    [Parameter] public required ResourceItemDto SelectedResource { get; set; }

    /// <summary>
    /// Supplied by the parent and awaited after every search, add and delete; the list it returns
    /// becomes the grid's rows.
    /// </summary>
    [Parameter] public Func<GrantQueryDto, Task<List<GrantViewModel>>> OnFetchGrants { get; set; }

    /// <summary>
    /// Used as the tooltip (title attribute) of the add button in the toolbar.
    /// </summary>
    private string _title = "Add Group";
    
    private AlsalioFilterGroup? _alsalioFilterGroupRef;

    /// <summary>
    /// While true, the add button, the permission selects and the delete buttons are disabled, and
    /// BuildContent skips the status area.
    /// </summary>
    private bool _loading = false;
    /// <summary>
    /// While true, BuildContent draws an indeterminate progress bar above the grid; only
    /// FilterValuesChanged sets it.
    /// </summary>
    private bool _gridProcessing = false;
    /// <summary>
    /// Chooses the status: true shows the success alert, false shows the error component, which
    /// stays hidden while _errorMessage is empty.
    /// </summary>
    private bool _isSuccess = false;
    private string _errorMessage = string.Empty;
    /// <summary>
    /// Last resource id seen by OnParametersSet, used to clear the status when the selection
    /// changes; being static, it is shared by every instance of this component.
    /// </summary>
    private static int _resourceId;
    private OrgService? _orgService;

    /// <summary>
    /// The order here is the order of the items in the permission select; GetAccessType maps
    /// Create, Update and Execute to AccessType.Custom.
    /// </summary>
    private static readonly Permission[] PermissionOptions =
    {
        Permission.None,
        Permission.ReadOnly,
        Permission.Create,
        Permission.Update,
        Permission.Execute,
        Permission.CreateReadUpdateDelete,
        Permission.All
    };
    
    /// <summary>
    /// A single text filter; ToGrantQueryDto reads the key "Search", the same text as this item's
    /// label. Its ValuesChanged only logs, and the reload happens through FilterValuesChanged on
    /// the group.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new List<AlsalioFilterItem>
    {
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.Text,
            Label ="Search",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = filterValue =>
            {
                Console.WriteLine("Search: " + filterValue);
                return Task.CompletedTask;
            },
            Width = 6
        }
    };

    /// <summary>
    /// Builds paper, then grid, then one full-width item (sm 12) whose content is BuildContent.
    /// Each nested fragment gets its own builder, so numbering restarts at 0 in each one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "MaxWidth", "1200px");
        builder.AddComponentParameter(2, "Height", "800px");
        builder.AddComponentParameter(3, "Class", "px-6");
        builder.AddAttribute(4, "ChildContent", new RenderFragment(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudGrid>(5);
            gridBuilder.AddComponentParameter(6, "Spacing", 3);
            gridBuilder.AddComponentParameter(7, "Class", "mt-0");
            gridBuilder.AddAttribute(8, "ChildContent", new RenderFragment(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudItem>(9);
                itemBuilder.AddComponentParameter(10, "sm", 12);
                itemBuilder.AddAttribute(11, "ChildContent", new RenderFragment(BuildContent));
                itemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the toolbar, a 4px strip, the grid in a div capped at 615px with vertical scrolling,
    /// and finally the status area.
    /// </summary>
    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Outlined", false);
        builder.AddAttribute(3, "ChildContent", new RenderFragment(contentBuilder =>
        {
            // BuildToolbar takes sequence numbers 0–3 on this builder, so the later frames start
            // at 10 to stay distinct and ascending.
            BuildToolbar(contentBuilder);

            // The strip is always rendered at a fixed height, so showing or hiding the progress
            // bar does not move the grid.
            contentBuilder.OpenElement(10, "div");
            contentBuilder.AddAttribute(11, "style", "height: 4px; margin-top:8px");
            if (_gridProcessing)
            {
                contentBuilder.OpenComponent<MudProgressLinear>(12);
                contentBuilder.AddComponentParameter(13, "Color", Color.Primary);
                contentBuilder.AddComponentParameter(14, "Indeterminate", true);
                contentBuilder.CloseComponent();
            }
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(20, "div");
            contentBuilder.AddAttribute(21, "style", "max-height:615px;overflow:scroll;overflow-x:hidden");
            BuildGrid(contentBuilder);
            contentBuilder.CloseElement();

            if (!_loading)
            {
                BuildStatus(contentBuilder);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Puts the filter group on the left and the add button on the right (space-between).
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Style", "justify-content:space-between; align-items:center");
        builder.AddAttribute(3, "ChildContent", new RenderFragment(stackBuilder =>
        {
            stackBuilder.OpenComponent<AlsalioFilterGroup>(4);
            stackBuilder.AddComponentParameter(5, "FilterItems", FilterItems);
            stackBuilder.AddComponentParameter(6, "ClearGridStyle", "margin-top:32px; margin-left:10px");
            // The group calls this with the current filter values keyed by name, which starts a
            // server reload.
            stackBuilder.AddComponentParameter(7, "FilterValuesChanged", new Func<Dictionary<string, string>, Task>(FilterValuesChanged));
            // Keeps a handle to the rendered filter group instance.
            stackBuilder.AddComponentReferenceCapture(8, reference => _alsalioFilterGroupRef = (AlsalioFilterGroup)reference);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudFab>(9);
            stackBuilder.AddComponentParameter(10, "Disabled", _loading);
            stackBuilder.AddAttribute(11, "title", _title);
            stackBuilder.AddComponentParameter(12, "StartIcon", Icons.Material.Filled.Add);
            stackBuilder.AddComponentParameter(13, "Color", Color.Primary);
            stackBuilder.AddComponentParameter(14, "Size", Size.Medium);
            stackBuilder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddNewUserDialog));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows 10 rows per page in form edit mode and sends committed edits to CommittedItemChanges.
    /// The three columns are the read-only group name, the permission with an edit template, and a
    /// read-only action column holding the delete button.
    /// </summary>
    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioDataGrid<GrantViewModel>>(0);
        builder.AddComponentParameter(1, "Items", GroupGrantList);
        builder.AddComponentParameter(2, "Selection", false);
        builder.AddComponentParameter(3, "RowsPerPage", 10);
        builder.AddComponentParameter(4, "CellHeight", 50);
        builder.AddComponentParameter(5, "ReadOnly", false);
        builder.AddComponentParameter(6, "EditMode", DataGridEditMode.Form);
        builder.AddComponentParameter(7, "OnCommittedItemChanges", EventCallback.Factory.Create<GrantViewModel>(this, CommittedItemChanges));
        builder.AddAttribute(8, "AlsalioDataGridColumnTemplate", new RenderFragment(columnBuilder =>
        {
            Expression<Func<GrantViewModel, string>> groupName = x => x.GroupName;
            columnBuilder.OpenComponent<PropertyColumn<GrantViewModel, string>>(9);
            columnBuilder.AddComponentParameter(10, "Editable", false);
            columnBuilder.AddComponentParameter(11, "Property", groupName);
            columnBuilder.AddComponentParameter(12, "Title", "Group");
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<TemplateColumn<GrantViewModel>>(13);
            columnBuilder.AddComponentParameter(14, "Title", "Permission");
            // The permission column has only an edit template, so the select appears while a row
            // is being edited.
            columnBuilder.AddAttribute(15, "EditTemplate", new RenderFragment<CellContext<GrantViewModel>>(context => BuildPermissionEditor(context)));
            columnBuilder.CloseComponent();

            columnBuilder.OpenComponent<TemplateColumn<GrantViewModel>>(16);
            columnBuilder.AddComponentParameter(17, "Editable", false);
            columnBuilder.AddComponentParameter(18, "Title", "Action");
            columnBuilder.AddAttribute(19, "CellTemplate", new RenderFragment<CellContext<GrantViewModel>>(context => BuildDeleteButton(context)));
            columnBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The select gets the row's current Permission one-way. On ValueChanged, HandleValueChanged
    /// writes the new value and saves it at once, without waiting for the form's own commit. The
    /// loop reuses sequence numbers 10 and 11 for each option, which Blazor allows inside loops.
    /// </summary>
    private RenderFragment BuildPermissionEditor(CellContext<GrantViewModel> context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width:50%");
        builder.OpenComponent<MudSelect<Permission>>(2);
        builder.AddComponentParameter(3, "Disabled", _loading);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Variant", Variant.Outlined);
        builder.AddComponentParameter(6, "Value", context.Item.Permission);
        builder.AddComponentParameter(7, "AnchorOrigin", Origin.BottomCenter);
        // Closes over this row's context, so the change goes to the row being edited.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<Permission>(this, value => HandleValueChanged(context, value)));
        builder.AddAttribute(9, "ChildContent", new RenderFragment(itemBuilder =>
        {
            foreach (var permission in PermissionOptions)
            {
                itemBuilder.OpenComponent<MudSelectItem<Permission>>(10);
                itemBuilder.AddComponentParameter(11, "Value", permission);
                itemBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// The click handler captures this row's GrantId, so each button deletes only its own grant.
    /// </summary>
    private RenderFragment BuildDeleteButton(CellContext<GrantViewModel> context) => builder =>
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "Disabled", _loading);
        builder.AddComponentParameter(2, "Icon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(3, "Size", Size.Small);
        builder.AddComponentParameter(4, "Color", Color.Surface);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnGrantDelete(context.Item.GrantId)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Example: after a successful delete, _isSuccess is true and the alert reads "Saved
    /// successfully". After a failed update, _isSuccess is false and the error component shows the
    /// message that was set.
    /// </summary>
    private void BuildStatus(RenderTreeBuilder builder)
    {
        if (_isSuccess)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            builder.AddAttribute(2, "style", "justify-content:center; height:40px");
            builder.OpenComponent<MudAlert>(3);
            builder.AddComponentParameter(4, "Style", "min-width:600px");
            builder.AddComponentParameter(5, "Severity", Severity.Success);
            builder.AddComponentParameter(6, "Dense", true);
            builder.AddAttribute(7, "ChildContent", new RenderFragment(alertBuilder =>
            {
                alertBuilder.AddContent(8, "Saved successfully");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<AlsalioErrorMessage>(9);
            builder.AddComponentParameter(10, "Message", _errorMessage);
            builder.AddComponentParameter(11, "Size", AlsalioErrorMessage.ErrorSize.Small);
            builder.AddComponentParameter(12, "Visible", !string.IsNullOrEmpty(_errorMessage));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// If no OrgService is cascaded, _orgService stays null and every action guarded by it returns
    /// at once. The status is cleared here so the first render shows neither alert nor error.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (OrgServiceProvider == null) return;
        _orgService = await OrgServiceProvider;
        _errorMessage = string.Empty;
        _isSuccess = false;
        _ = _orgService;
    }
    
    /// <summary>
    /// Example: moving from resource 5 to 7 clears any error or success status. A re-render that
    /// still has resource 7 keeps the status as it is.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (_resourceId != SelectedResource.ResourceId)
        {
            _errorMessage = string.Empty;
            _isSuccess = false;
            _resourceId = SelectedResource.ResourceId;
        }
        
        base.OnParametersSet();
    }

    /// <summary>
    /// The first StateHasChanged draws the progress bar before the await, and the second removes it
    /// once the new list has been assigned.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string,string> values)
    {
        _gridProcessing = true;
        StateHasChanged();
        
        var queryDto = ToGrantQueryDto(values);
        
        GroupGrantList = await (OnFetchGrants!(queryDto));
        
        _gridProcessing = false;
        StateHasChanged();
    }

    /// <summary>
    /// Always asks for page 1 with Options.MaxPageSize rows. The dictionary must contain a "Search"
    /// key, since the indexer throws when the key is absent.
    /// </summary>
    private GrantQueryDto ToGrantQueryDto(Dictionary<string, string> filterItems)
    {
        var queryDto = new GrantQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };
        

        var search = filterItems["Search"];
        if (search != null!)
        {
            queryDto.Search = search;
        }
        return queryDto;
    }

    /// <summary>
    /// Passes the resource and the group ids already listed to the add dialog and waits for it to
    /// close. On cancel, it resets the flags and returns without reloading. Otherwise, it reloads
    /// from page 1 with no search text, so an active search is not applied to the new list. Any
    /// exception becomes a generic add error.
    /// </summary>
    private async void ShowAddNewUserDialog()
    {
        if (_orgService == null) return;
        _loading = true;
        try
        {
            var parameters = new DialogParameters
            {
                { "SelectedResource", SelectedResource },
                {
                    "ExistingGroupIds",
                    GroupGrantList.Select(group => group.GroupId).ToList()
                }
            };
            var dialogOptions = new DialogOptions
            {
                MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true,
            };
            // No title is passed because the dialog is shown with NoHeader.
            var dialog = DialogService.Show<AddGroupToResourceOverlay>(null, parameters, dialogOptions);

            var result = await dialog.Result;
            if (result.Canceled)
            {
                _isSuccess = false;
                _loading = false;
                _errorMessage = "";
                return;
            }
            
            GroupGrantList = await OnFetchGrants(new GrantQueryDto
            {
                PageNum = 1,
                PageSize = Options.MaxPageSize
            });
        }
        catch (Exception e)
        {
            _isSuccess = false;
            _errorMessage = "Error while adding this group to the selected resource";
        }

        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Nothing happens unless the user confirms. The loading state is rendered before the API
    /// delete. Success is set before the reload, and the catch resets it if either the delete or
    /// the reload throws.
    /// </summary>
    private async void OnGrantDelete(int grantId)
    {
        if (_orgService == null) return;
        if (await DialogService.ConfirmDelete())
        {
            _loading = true;
            StateHasChanged();

            try
            {
                await _orgService.Api.Grant[grantId].DeleteAsync();
                _isSuccess = true;
                GroupGrantList = await OnFetchGrants(new GrantQueryDto
                {
                    PageNum = 1,
                    PageSize = Options.MaxPageSize
                });
            }
            catch (Exception e)
            {
                _isSuccess = false;
                _errorMessage = "Error while deleting this user from the selected group";
            }

            _loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Updates the row object in place so the grid shows the chosen value, then saves it through
    /// the same path as a form commit.
    /// </summary>
    private async Task HandleValueChanged(CellContext<GrantViewModel> context, Permission newPermission)
    {
        context.Item.Permission = newPermission;
        await CommittedItemChanges(context.Item);
    }
    
    
    /// <summary>
    /// Derives AccessType on the row, then builds a DTO that carries only Permission. The DTO is
    /// validated and the permission is checked with AllowedAccess for this resource name; only when
    /// both pass is the update sent. A denied check sets a message naming the resource and
    /// permission. Any thrown exception, validation included, sets a generic message.
    /// </summary>
    private async Task CommittedItemChanges(GrantViewModel grantView)
    {
        if (_orgService == null) return;
        _loading = true;
        grantView.AccessType = GetAccessType(grantView.Permission);
        var updateDto = new GrantUpdateDto
        {
            Permission = grantView.Permission,
        };
        try
        {
            await ValidationHelper.ValidateDto(updateDto, new GrantUpdateDtoValidator());
            var allowedAccess =
                await _orgService.AllowedAccess(grantView.ResourceName, grantView.Permission);
            if (allowedAccess)
            {
                await _orgService.Api.Grant[grantView.GrantId].UpdateAsync(updateDto);
                // No explicit StateHasChanged here: both callers are EventCallbacks bound to this
                // component, and Blazor re-renders after the handler's task completes.
                _isSuccess = true;
                _loading = false;
            }
            else
            {
                _isSuccess = false;
                _errorMessage = $"You do not have sufficient access to update permission {grantView.ResourceName} with {grantView.Permission}. Please contact system administrator";
                _loading = false;
                StateHasChanged();
            }
        }
        catch (Exception e)
        {
            _isSuccess = false;
            _errorMessage = "Something Happened in the system. Please contact system administrator";
            _loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Example: CreateReadUpdateDelete maps to AccessType.CRUD, while Update, which has no case of
    /// its own, maps to AccessType.Custom.
    /// </summary>
    private AccessType GetAccessType(Permission permission)
    {
        return permission switch
        {
            Permission.None => AccessType.None,
            Permission.ReadOnly => AccessType.ReadOnly,
            Permission.CreateReadUpdateDelete => AccessType.CRUD,
            Permission.All => AccessType.All,
            _ => AccessType.Custom
        };
    }
}
