/*
 * Lists the users of one purchase group in a filterable data grid, and lets a user add members
 * through a dialog or remove them after a delete confirmation. On first initialization the
 * component awaits the cascaded OrgService and builds the starting query and a single search
 * filter. Every later parameter set reloads the list through GetUsersList, which returns an empty
 * list until the service and both the customer and group ids are present. Filter changes, a
 * confirmed add dialog and a delete call that completes all rebuild _userList through that same
 * method. Two flags drive the view: _loading shows the progress bar, while _isLoading disables the
 * buttons and hides the status messages.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups.Users;

[Authorize]
public class PurchaseGroupUsers() : ComponentBase {

    /// <summary>
    /// Set only through SetLoading around API fetches, and read by the render to show the
    /// indeterminate progress bar.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Set around the add dialog and the delete call; while true, the add and delete buttons are
    /// disabled and neither the success alert nor the error message renders.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Obtained once in OnInitializedAsync from the cascaded task; while null, GetUsersList returns
    /// an empty list without calling the API.
    /// </summary>
    private OrgService _orgService;
    /// <summary>
    /// Set after a confirmed add or a delete call that completes, and reset on each parameter set
    /// or cancelled dialog; chooses between the success alert and the error component.
    /// </summary>
    private bool _isSuccess;
    private AlsalioFilterGroup _alsalioFilterGroupRef;
    /// <summary>
    /// Bound to the data grid and replaced as a whole on every reload; also the source of
    /// ExistingUserIds passed to the add dialog.
    /// </summary>
    private List<UserViewModel> _userList { get; set; } = new List<UserViewModel>();
    private string _errorMessage = string.Empty;
    /// <summary>
    /// Last query used, so add and delete reloads keep the current search; replaced on each filter
    /// change.
    /// </summary>
    public UserQueryDto _userQuery = new UserQueryDto();
    private List<AlsalioFilterItem> _filterItems { get; set; } = new List<AlsalioFilterItem>();

    [Inject]
    public IDialogService DialogService { get; set; }

    /// <summary>
    /// Both ids must have values for GetUsersList to query; only the group id is sent to the fetch
    /// and delete calls.
    /// </summary>
    [Parameter]
    public int? SelectedPurchaseGroupCustomerId { get; set; }

    [Parameter]
    public int? SelectedPurchaseGroupId { get; set; }

    /// <summary>
    /// When true, the add button stays disabled whatever the loading state.
    /// </summary>
    [Parameter]
    public bool IsNewPurchaseGroup { get; set; }

    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }

    protected override async Task OnInitializedAsync(){
        // Returning early leaves _orgService null, so the following parameter load yields an empty
        // list.
        if(OrgServiceProvider is null){ return; }
        _orgService = await OrgServiceProvider;
        if(_orgService is null){ return; }
        // Starts at page 1 and asks for up to Options.MaxPageSize rows.
        _userQuery = new UserQueryDto() { PageNum = 1, PageSize = Options.MaxPageSize };
        // Defines one text filter labelled Search; ToUserQueryDto reads a "Search" key from the
        // values the filter group raises.
        _filterItems = new List<AlsalioFilterItem>(1)
        {
            new() {
                FilterType = AlsalioFilterType.AlsalioTextInput,
                Label = "Search",
                GridStyle = "padding:28px 12px 12px 12px",
                ValuesChanged = (value) => {
                    // This per-item callback only writes the value to the console; the query
                    // itself is rebuilt in FilterValuesChanged.
                    Console.WriteLine($"Search: {value}");
                    return Task.CompletedTask;
                },
                Width = 6
            },
        };
        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Runs after initialization and on every parameter change, so a new group id clears status
        // and error before reloading.
        _isSuccess = false;
        _errorMessage = string.Empty;
        // Emptied first so a render during the await below shows no rows from the previous group.
        _userList = new List<UserViewModel>();
        _userList = await GetUsersList(_userQuery);
        await base.OnParametersSetAsync();
    }

    private async Task<List<UserViewModel>> GetUsersList(UserQueryDto userQuery){
        // Guard: any missing dependency or id yields an empty list and no loading flicker.
        if(_orgService is null || !SelectedPurchaseGroupCustomerId.HasValue || !SelectedPurchaseGroupId.HasValue){ return new List<UserViewModel>(); }
        // SetLoading triggers a render, so the progress bar appears before the request starts.
        SetLoading(true);
        // Exceptions propagate to the caller; the add and delete handlers catch them into
        // _errorMessage.
        var queryResult = await _orgService.Api.PurchaseGroupUsers.GetUsersAsync(SelectedPurchaseGroupId.Value, userQuery);
        if(queryResult.Items.Count == 0)
        {
            SetLoading(false);
            return new List<UserViewModel>();
        }
        // Maps each API item to the view model the grid columns read (PictureUrl, Name, UserId).
        var result = queryResult.Items.Select(l => l.ToUserViewModel()).ToList();
        SetLoading(false);
        return result;
    }

    /// <summary>
    /// Calls StateHasChanged so the progress bar updates even in the middle of an async handler.
    /// </summary>
    private void SetLoading(bool value)
    {
        _loading = value;
        StateHasChanged();
    }

    /// <summary>
    /// Raised by AlsalioFilterGroup; rebuilds the query from the current values and refetches,
    /// starting again from the first page.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        SetLoading(true);
        // Replacing the query also resets paging to page 1.
        _userQuery = ToUserQueryDto(values);
        _userList = await GetUsersList(_userQuery);
        SetLoading(false);
    }

    private UserQueryDto ToUserQueryDto(Dictionary<string, string> filterItems){
        // Example: {"Search": "ann"} yields PageNum 1, PageSize Options.MaxPageSize and Search
        // "ann"; a null value leaves Search at its default.
        var userQueryDto = new UserQueryDto {PageNum = 1, PageSize = Options.MaxPageSize};

        if (filterItems["Search"] is {} searchValue) userQueryDto.Search = searchValue;
        return userQueryDto;
    }

    /// <summary>
    /// Opens the add dialog with the group ids and current member ids; a confirmed result reloads
    /// with the current query, a cancel clears success, progress bar and error.
    /// </summary>
    private async void ShowAddNewUserDialog(){
        _isLoading = true;
        try{
            var parameters = new DialogParameters();
            parameters.Add("SelectedPurchaseGroupCustomerId", SelectedPurchaseGroupCustomerId);
            parameters.Add("SelectedPurchaseGroupId", SelectedPurchaseGroupId);
            // Lets the dialog know which users already belong to the group.
            parameters.Add("ExistingUserIds", _userList.Select(us => us.UserId).ToList());
            var options = new DialogOptions() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, NoHeader = true };
            var dialog = DialogService?.Show<PurchaseGroupUserAddDialog>(null, parameters, options);
            // Completes only when the dialog closes, either confirmed or cancelled.
            var result = await dialog.Result;
            if (result.Canceled) {
                _isSuccess = false;
                _loading = false;
                ClearErrorMessage();
            }else{
                _isSuccess = true;
                _userList = await GetUsersList(_userQuery);
            }
        }catch(Exception) {
            _errorMessage = "Error while adding this user to the selected group";
        }
        // Cleared on every path, then one render shows the outcome.
        _isLoading = false;
        StateHasChanged();
    }

    private void ClearErrorMessage() => _errorMessage = string.Empty;

    /// <summary>
    /// Nothing happens unless ConfirmDelete returns true; if SelectedPurchaseGroupId has no value,
    /// Value throws inside the try and the delete error message is shown.
    /// </summary>
    private async Task OnUserDelete(int userId){
        var result = await DialogService.ConfirmDelete();
        if(result)
        {
            _isLoading = true;
            try{
                await _orgService.Api.PurchaseGroupUsers.DeleteUser(SelectedPurchaseGroupId.Value, userId);
                _isSuccess = true;
                // Reloads with the current query so the deleted row disappears and the search
                // stays applied.
                _userList = await GetUsersList(_userQuery);
            }catch(Exception) {
                _errorMessage = "Error while deleting this user from the selected group";
            }
            _isLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Hand-built render tree with a fixed sequence number per call site so Blazor's diff can match
    /// frames across renders; nesting is outer paper, grid, full-width item, flat paper hosting
    /// BuildContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "MaxWidth", "1200px");
        builder.AddComponentParameter(2, "Class", "pa-3 mt-3 d-flex flex-row flex-wrap gap-x-8 gap-y-4 justify-start align-content-start");
        builder.AddComponentParameter(3, "Height", "650px");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudGrid>(5);
            gridBuilder.AddComponentParameter(6, "Spacing", 3);
            gridBuilder.AddComponentParameter(7, "Class", "mt-0");
            gridBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudItem>(9);
                itemBuilder.AddComponentParameter(10, "sm", 12);
                itemBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.OpenComponent<MudPaper>(12);
                    paperBuilder.AddComponentParameter(13, "Elevation", 0);
                    paperBuilder.AddComponentParameter(14, "Outlined", false);
                    paperBuilder.AddAttribute(15, "ChildContent", (RenderFragment)BuildContent);
                    paperBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders, top to bottom: a row with the filter group and the add button, a progress strip,
    /// the scrollable user grid, then a status area.
    /// </summary>
    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(16);
        builder.AddComponentParameter(17, "Row", true);
        builder.AddComponentParameter(18, "Style", "justify-content:space-between; align-items:center");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<AlsalioFilterGroup>(20);
            stackBuilder.AddComponentParameter(21, "FilterItems", _filterItems);
            stackBuilder.AddComponentParameter(22, "ClearGridStyle", "margin-top:32px; margin-left:10px");
            // Wraps FilterValuesChanged as the callback the filter group raises with its current
            // values.
            stackBuilder.AddComponentParameter(23, "FilterValuesChanged", new Func<Dictionary<string, string>, Task>(FilterValuesChanged));
            // Stores the filter group instance each time it is rendered.
            stackBuilder.AddComponentReferenceCapture(24, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudFab>(26);
            // Blocked while an add or delete is in progress and for a group that is still new.
            stackBuilder.AddComponentParameter(27, "Disabled", _isLoading || IsNewPurchaseGroup);
            stackBuilder.AddComponentParameter(28, "StartIcon", Icons.Material.Filled.Add);
            stackBuilder.AddComponentParameter(29, "Color", Color.Primary);
            stackBuilder.AddComponentParameter(30, "Size", Size.Medium);
            stackBuilder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAddNewUserDialog));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // The 4px strip is always emitted, so showing the progress bar does not shift the grid
        // below.
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "style", "height: 4px; margin-top:8px");
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(35);
            builder.AddComponentParameter(36, "Color", Color.Primary);
            builder.AddComponentParameter(37, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "max-height:615px;overflow:scroll;");
        builder.OpenComponent<AlsalioDataGrid<UserViewModel>>(41);
        builder.AddComponentParameter(42, "Items", _userList);
        builder.AddComponentParameter(43, "Selection", false);
        // The grid shows 10 rows per page.
        builder.AddComponentParameter(44, "RowsPerPage", 10);
        builder.AddComponentParameter(45, "CellHeight", 50);
        builder.AddAttribute(46, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildColumns);
        builder.CloseComponent();
        builder.CloseElement();

        // While idle, success wins over the error; the error component stays hidden unless
        // _errorMessage is non-empty.
        if (!_isLoading)
        {
            if (_isSuccess)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "d-flex");
                builder.AddAttribute(72, "style", "justify-content:center; height:40px");
                builder.OpenComponent<MudAlert>(73);
                builder.AddComponentParameter(74, "Style", "min-width:600px");
                builder.AddComponentParameter(75, "Severity", Severity.Success);
                builder.AddComponentParameter(76, "Dense", true);
                builder.AddAttribute(77, "ChildContent", (RenderFragment)(alertBuilder => alertBuilder.AddContent(78, "Saved successfully")));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<AlsalioErrorMessage>(79);
                builder.AddComponentParameter(80, "Message", _errorMessage);
                builder.AddComponentParameter(81, "Size", AlsalioErrorMessage.ErrorSize.Small);
                builder.AddComponentParameter(82, "Visible", !string.IsNullOrEmpty(_errorMessage));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Defines three columns: avatar image, name, and a delete button.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<UserViewModel>>(47);
        builder.AddComponentParameter(48, "Title", "User");
        builder.AddAttribute(49, "CellTemplate", (RenderFragment<CellContext<UserViewModel>>)(context => cellBuilder =>
        {
            cellBuilder.OpenComponent<MudImage>(50);
            cellBuilder.AddComponentParameter(51, "ObjectFit", ObjectFit.Cover);
            // Renders the user's picture as a 30x30 circle cropped to fill.
            cellBuilder.AddComponentParameter(52, "Src", context.Item.PictureUrl);
            cellBuilder.AddComponentParameter(53, "Width", 30);
            cellBuilder.AddComponentParameter(54, "Height", 30);
            cellBuilder.AddComponentParameter(55, "Style", "border-radius: 100px");
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // PropertyColumn takes an expression rather than a delegate and reads the cell value from
        // it.
        Expression<Func<UserViewModel, string>> nameProperty = x => x.Name;
        builder.OpenComponent<PropertyColumn<UserViewModel, string>>(57);
        builder.AddComponentParameter(58, "Property", nameProperty);
        builder.AddComponentParameter(59, "Title", "Name");
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<UserViewModel>>(61);
        // Empty title so the action column has no header text.
        builder.AddComponentParameter(62, "Title", "");
        builder.AddAttribute(63, "CellTemplate", (RenderFragment<CellContext<UserViewModel>>)(context => cellBuilder =>
        {
            cellBuilder.OpenComponent<MudIconButton>(64);
            cellBuilder.AddComponentParameter(65, "Disabled", _isLoading);
            cellBuilder.AddComponentParameter(66, "Icon", Icons.Material.Filled.Delete);
            cellBuilder.AddComponentParameter(67, "Size", Size.Small);
            cellBuilder.AddComponentParameter(68, "Color", Color.Surface);
            // Each row's callback captures that row's UserId, so the delete targets the clicked
            // user.
            cellBuilder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OnUserDelete(context.Item.UserId))));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

}
