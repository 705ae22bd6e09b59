/*
 * Lets an administrator pick users of one customer and add them to a purchase group in one bulk
 * call. On initialization it awaits the cascaded org service, looks up the id of the group named
 * by GroupName, and loads the customer's users, dropping any whose ids are in ExistingUserIds.
 * Search text from the filter group builds a new query and reloads the list through the same fetch
 * method. Grid selection is held in _selectedUsers, and saving sends one record per selected user
 * before closing the dialog. The markup is built by hand in BuildRenderTree and its helper
 * methods, each call site using a fixed sequence number.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups.Users;

[Authorize]
public class PurchaseGroupUserAddDialog : ComponentBase
{
    /// <summary>
    /// The same string is compared in OnSelectedItemsChanged, so a new selection clears the error
    /// only when it is this validation message.
    /// </summary>
    private const string ShouldHasAtLeastOneSelectedUserErrorMessage = "Please select at least one user";
    /// <summary>
    /// Group name looked up at startup; user fetches run only once this lookup has returned an id.
    /// </summary>
    private const string GroupName = "Progressive Purchasing";

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }

    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }

    [Parameter]
    public List<int> ExistingUserIds { get; set; } = new();

    [Parameter]
    public int SelectedPurchaseGroupCustomerId { get; set; }

    [Parameter]
    public int SelectedPurchaseGroupId { get; set; }

    /// <summary>
    /// A non-empty value both shows the error component and disables the save button.
    /// </summary>
    private string _errorMessage { get; set; } = string.Empty;

    private bool HasExistingUserIds => ExistingUserIds.Any();

    private List<AlsalioFilterItem> _filterItems = new();
    private List<UserItemDto> _usersList = new();
    private UserQueryDto _userQuery = new();
    private List<UserItemDto> _selectedUsers = new();

    private AlsalioFilterGroup _alsalioFilterGroupRef;
    private bool _loading = false;
    private OrgService _orgService;
    /// <summary>
    /// Stays null when no group matches GroupName, and then GetUsersList returns an empty list
    /// without calling the user API.
    /// </summary>
    private int? _progressivePurchasingGroupId;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // First page at the largest page size from Options, so one request fetches as many users
        // as that size allows.
        _userQuery = new UserQueryDto { PageNum = 1, PageSize = Options.MaxPageSize };
        // A single search filter; its label "Search" is the key ToUserQueryDto reads from the
        // values dictionary.
        _filterItems = new List<AlsalioFilterItem>(1)
        {
            new()
            {
                FilterType = AlsalioFilterType.Search,
                Label = "Search",
                GridStyle = "padding:28px 12px 12px 12px",
                ValuesChanged = value =>
                {
                    Console.WriteLine("Search: " + value);
                    return Task.CompletedTask;
                },
                Width = 6
            },
        };

        // If the provider or the service it yields is null, no list is loaded, and OnSave later
        // returns false.
        if (OrgServiceProvider == null) return;

        _orgService = await OrgServiceProvider;
        
        if (_orgService == null) return;

        // The group lookup has to finish first, because GetUsersList returns nothing while
        // _progressivePurchasingGroupId has no value.
        _progressivePurchasingGroupId = await GetGroupDetails(GroupName);
        _usersList = await GetUsersList(_userQuery);
    }

    /// <summary>
    /// Re-renders right away so the progress bar in BuildCardContent appears or disappears with the
    /// flag.
    /// </summary>
    private void SetLoading(bool value)
    {
        _loading = value;
        StateHasChanged();
    }

    private async Task<int?> GetGroupDetails(string groupName)
    {
        // Asks for one item filtered by name; only that item's GroupId is used.
        var groupsResult = await _orgService.Api.Group.ListAsync(new GroupQueryDto
        {
            PageSize = 1,
            GroupName = groupName,
        });

        // A null result or an empty page yields null, which makes every later user fetch return an
        // empty list.
        if (groupsResult == null || groupsResult.Items.Count == 0) return null;

        var firstGroup = groupsResult.Items.FirstOrDefault();

        return firstGroup?.GroupId;
    }

    private async Task<List<UserItemDto>> GetUsersList(UserQueryDto userQueryDto)
    {
        SetLoading(true);

        // Loading is cleared before the early return so the progress bar does not stay on.
        if (!_progressivePurchasingGroupId.HasValue)
        {
            SetLoading(false);
            return new List<UserItemDto>();
        }

        // Each fetch is limited to the chosen customer and to the customer group type, whatever
        // query the caller built.
        userQueryDto.CustomerId = SelectedPurchaseGroupCustomerId;
        userQueryDto.GroupTypes = new List<int>
        {
            (int)GroupTypeEnum.PpCustomer,
        };

        // A null Items collection becomes an empty list rather than an exception at the filter
        // below.
        var allUsers = (await _orgService.Api.User.ListAsync(userQueryDto))
            .Items?.ToList() ?? new List<UserItemDto>();

        SetLoading(false);
        // Existing users are removed on the client after the page is fetched, so fewer rows than
        // PageSize can remain; for example fetched ids 5, 6 and 7 with ExistingUserIds [6] leave 5
        // and 7.
        return allUsers
            .Where(u => ExistingUserIds.Count == 0 || !ExistingUserIds.Contains(u.UserId))
            .ToList();
    }

    /// <summary>
    /// Cancel closes the dialog with no result, unlike OnSave, which calls Close.
    /// </summary>
    public void OnLookupClose() => MudDialog.Cancel();

    /// <summary>
    /// The grid passes its whole current selection, which replaces the previous list instead of
    /// being merged into it.
    /// </summary>
    private void OnSelectedItemsChanged(IEnumerable<UserItemDto> items)
    {
        _selectedUsers = items.ToList();
        if (AnySelectedUsers() && _errorMessage.Equals(ShouldHasAtLeastOneSelectedUserErrorMessage))
        {
            ClearErrorMessage();
        }
    }

    private void ClearErrorMessage()
    {
        _errorMessage = string.Empty;
    }

    public async Task<bool> OnSave()
    {
        // With no service nothing is sent, and false goes back to the process button that called
        // OnSave.
        if (_orgService == null) return false;

        // An empty selection sets the message and re-renders so it shows and the button turns
        // disabled, then returns false without calling the API.
        if (!AnySelectedUsers())
        {
            _errorMessage = ShouldHasAtLeastOneSelectedUserErrorMessage;
            StateHasChanged();
            return false;
        }

        if (_selectedUsers.Count > 0)
        {
            // Builds one record per selected user, all with the same SelectedPurchaseGroupId; for
            // example two selected users and group 9 give (9, first user) and (9, second user) in
            // one request.
            var items = new List<PurchaseGroupUserDataDto>();

            foreach (var selectedUser in _selectedUsers)
            {
                var purchaseGroupUserCreateDto = new PurchaseGroupUserDataDto
                {
                    PurchaseGroupId = SelectedPurchaseGroupId,
                    UserId = selectedUser.UserId,
                };
                items.Add(purchaseGroupUserCreateDto);
            }

            if (items.Count != 0)
            {
                await _orgService.Api.PurchaseGroupUsers.CreateBulkAsync(items);
            }
        }

        // Reached only after the bulk create completes; if that call throws, the exception
        // propagates and the dialog stays open.
        MudDialog.Close();
        return true;
    }
    
    private bool AnySelectedUsers() => _selectedUsers.Count != 0;
    
    /// <summary>
    /// Handler given to the filter group; the query is replaced rather than merged, and the loading
    /// flag is set here and again inside GetUsersList.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _loading = true;
        StateHasChanged();

        // Each search starts again from page 1 at the maximum page size.
        _userQuery = ToUserQueryDto(values);
        _usersList = await GetUsersList(_userQuery);

        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Reads only the "Search" value; customer id and group type are added later by GetUsersList,
    /// so they apply to every search.
    /// </summary>
    private UserQueryDto ToUserQueryDto(Dictionary<string, string> filterItems)
    {
        var userQueryDto = new UserQueryDto { PageNum = 1, PageSize = Options.MaxPageSize };

        // A null value leaves Search unset, so the fetch returns the customer's users without a
        // text filter.
        if (filterItems["Search"] is not null)
            userQueryDto.Search = filterItems["Search"];

        return userQueryDto;
    }

    /// <summary>
    /// An overlay dialog wrapping one card whose header, content and actions are built by
    /// BuildCard.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioOverlayDialog>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<MudCard>(2);
            dialogBuilder.AddAttribute(3, "ChildContent", (RenderFragment)BuildCard);
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Header holds the title and a close button, content holds the filter, progress bar and grid,
    /// and actions hold the save button and the error message.
    /// </summary>
    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardHeader>(4);
        builder.AddAttribute(5, "CardHeaderContent", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<MudText>(6);
            headerBuilder.AddAttribute(7, "Typo", Typo.h6);
            headerBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(9, "Select Users");
            }));
            headerBuilder.CloseComponent();
        }));
        builder.AddAttribute(10, "CardHeaderActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudTooltip>(11);
            actionsBuilder.AddAttribute(12, "Text", "Close Lookup");
            actionsBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(tooltipBuilder =>
            {
                tooltipBuilder.OpenComponent<MudIconButton>(15);
                tooltipBuilder.AddAttribute(16, "Icon", Icons.Material.Filled.Close);
                // The close icon calls OnLookupClose, which cancels the dialog.
                tooltipBuilder.AddAttribute(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLookupClose));
                tooltipBuilder.AddAttribute(18, "Color", Color.Default);
                tooltipBuilder.CloseComponent();
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardContent>(20);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(60);
        builder.AddAttribute(61, "ChildContent", (RenderFragment)BuildCardActions);
        builder.CloseComponent();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioFilterGroup>(22);
        builder.AddAttribute(23, "FilterItems", _filterItems);
        builder.AddAttribute(24, "ClearGridStyle", "margin-top:32px; margin-left:10px");
        builder.AddAttribute(25, "FilterValuesChanged", new Func<Dictionary<string, string>, Task>(FilterValuesChanged));
        // Keeps the rendered filter group instance in _alsalioFilterGroupRef.
        builder.AddComponentReferenceCapture(26, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
        builder.CloseComponent();

        // A fixed 4px strip reserves the space for the progress bar whether or not it is shown.
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "style", "height: 4px; margin-top:8px");
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(30);
            builder.AddAttribute(31, "Color", Color.Primary);
            builder.AddAttribute(32, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "style", "max-height:615px;overflow:scroll;");
        builder.OpenComponent<AlsalioDataGrid<UserItemDto>>(36);
        // Shows _usersList, which each fetch replaces; selection changes go to
        // OnSelectedItemsChanged.
        builder.AddAttribute(37, "Items", _usersList);
        builder.AddAttribute(38, "RowsPerPage", 10);
        builder.AddAttribute(39, "CellHeight", 50);
        builder.AddAttribute(40, "OnSelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<UserItemDto>>(this, OnSelectedItemsChanged));
        builder.AddAttribute(41, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildUserColumns);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildUserColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<UserItemDto>>(42);
        builder.AddAttribute(43, "Title", "User");
        // Each row shows the user's PictureUrl as a 30 by 30 image with rounded corners.
        builder.AddAttribute(44, "CellTemplate", (RenderFragment<CellContext<UserItemDto>>)(context => imageBuilder =>
        {
            imageBuilder.OpenComponent<MudImage>(45);
            imageBuilder.AddAttribute(46, "ObjectFit", ObjectFit.Cover);
            imageBuilder.AddAttribute(47, "Src", context.Item.PictureUrl);
            imageBuilder.AddAttribute(48, "Width", 30);
            imageBuilder.AddAttribute(49, "Height", 30);
            imageBuilder.AddAttribute(50, "Style", "border-radius: 100px");
            imageBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<UserItemDto, string>>(52);
        builder.AddAttribute(53, "Property", (Expression<Func<UserItemDto, string>>)(x => x.Name));
        builder.AddAttribute(54, "Title", "Name");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<UserItemDto, string>>(56);
        builder.AddAttribute(57, "Property", (Expression<Func<UserItemDto, string>>)(x => x.Email));
        builder.AddAttribute(58, "Title", "Email");
        builder.CloseComponent();
    }

    private void BuildCardActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "pa-2 mb-2");
        builder.OpenComponent<AlsalioProcessButton>(64);
        builder.AddAttribute(65, "ExceptionDetail", false);
        // Disabled while an error message is set; choosing at least one user clears the validation
        // message and enables the button again.
        builder.AddAttribute(66, "Disabled", !string.IsNullOrEmpty(_errorMessage));
        builder.AddAttribute(67, "Text", "Add Users");
        builder.AddAttribute(68, "Color", Color.Primary);
        // The process button awaits OnSave and receives its bool result.
        builder.AddAttribute(69, "OnClick", new Func<Task<bool>>(OnSave));
        builder.AddAttribute(70, "Success", "Saved successfully");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<AlsalioErrorMessage>(72);
        builder.AddAttribute(73, "Message", _errorMessage);
        builder.AddAttribute(74, "Size", AlsalioErrorMessage.ErrorSize.Small);
        builder.AddAttribute(75, "Visible", !string.IsNullOrEmpty(_errorMessage));
        builder.CloseComponent();
    }
}
