/*
 * A dialog for picking users and adding them to a group, with its whole render tree built by hand
 * in code. OnInitializedAsync awaits the cascaded OrgService. Each filter change rebuilds a user
 * query, reloads the grid's list and drops users already in ExistingUserIds. Grid selection fills
 * _selectedUsers, which OnSave turns into validated memberships sent in one bulk call before
 * closing the dialog. The fields _loading and _errorMessage are shared with the render methods and
 * drive the progress bar, the save button's disabled state and the error text.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.User;

[Authorize]
public class AddUserToGroupOverlay : ComponentBase
{
    [CascadingParameter]
    MudDialogInstance MudDialog { get; set; } = default!;

    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }
    [Parameter]
    public int GroupId { get; set; }

    [Parameter]
    public string? GroupName { get; set; }

    [Parameter]
    public List<int> ExistingUserIds { get; set; } = [];

    [Parameter]
    public List<UserItemDto> UsersList { get; set; } = [];
    private OrgService? _orgService = default!;
    private string _errorMessage { get; set; } = string.Empty;
    private AlsalioFilterGroup? _alsalioFilterGroupRef;
    private bool _loading;
    public List<UserItemDto> _selectedUsers = [];
    public UserQueryDto _userQuery = new() { PageNum = 1, PageSize = Options.MaxPageSize };

    /// <summary>
    /// The single text filter only logs its value to the console here; the user reload is driven by
    /// FilterValuesChanged, which RenderContent hands to the filter group.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new()
{
    new AlsalioFilterItem
    {
        FilterType = AlsalioFilterType.Text,
        Label = "Search",
        GridStyle = "padding:28px 12px 12px 12px",
        ValuesChanged = value =>
        {
            Console.WriteLine($"Search: {value}");
            return Task.CompletedTask;
        },
        Width = 6
    }
};

    protected override async Task OnInitializedAsync()
    {

        // Without a provider _orgService stays null, so OnSave returns false and GetUsersList
        // returns an empty list; _errorMessage also stays empty in this case.
        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
        // A null UsersList makes the comparison false, so it gets the message just like an empty
        // list. This is the only place the message is set, and a non-empty message disables the
        // save button.
        _errorMessage = UsersList?.Count > 0 ? string.Empty : "You don't have sufficient permissions to view users or all users have been added";
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The spread copies the grid's selection into a new list, so later work uses this snapshot.
    /// </summary>
    private void OnSelectedItemsChanged(IEnumerable<UserItemDto> items) =>
     _selectedUsers = [.. items];

    /// <summary>
    /// Returns the outcome to AlsalioProcessButton. With nothing selected it returns true without
    /// closing the dialog.
    /// </summary>
    public async Task<bool> OnSave()
    {
        if (_orgService == null)
        {
            return false;
        }

        await Task.CompletedTask;
        if (_selectedUsers.Count > 0)
        {
            var memberships = new List<MembershipUpdateDto>();

            // Users already in the group are skipped, so the bulk call only gets new memberships.
            // For example, with existing IDs [3, 7] and users 3 and 5 selected, only user 5
            // becomes a membership.
            foreach (var user in _selectedUsers.Where(item => !ExistingUserIds.Contains(item.UserId)).ToList())
            {
                var membership = new MembershipUpdateDto { GroupId = GroupId, UserId = user?.UserId };

                try
                {
                    await ValidationHelper.ValidateDto(membership, new MembershipUpdateDtoValidator(), true);
                    memberships.Add(membership);
                }
                catch (Exception )
                {
                    // If validating any one membership throws, the method returns false before the
                    // bulk call, so none of the selected users are added.
                    return false;
                }
            }

            if (memberships.Any())
            {
                await _orgService.Api.Membership.CreateBulkAsync(memberships);
            }
            // Close marks a successful result, unlike OnLookupClose, which calls Cancel.
            MudDialog.Close();
        }

        return true;
    }

    public void OnLookupClose()
    {
        MudDialog.Cancel();
    }

    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        // The first StateHasChanged renders the progress bar before the await. The second hides it
        // and shows the new UsersList.
        _loading = true;
        StateHasChanged();
        _userQuery = ToUserQueryDto(values);
        UsersList = await GetUsersList(_userQuery);
        _loading = false;
        StateHasChanged();

    }


    /// <summary>
    /// Each search starts again from page 1 with the maximum page size and IsAdmin set to false; no
    /// earlier query values are carried over.
    /// </summary>
    private UserQueryDto ToUserQueryDto(Dictionary<string, string> filterItems)
    {
        var userQuery = new UserQueryDto()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize,
            IsAdmin = false
        };
        // The dictionary indexer throws KeyNotFoundException if the filter group sends no "Search"
        // key, so that key must be present.
        var Search = filterItems["Search"];
        if (Search is not null)
        {
            userQuery.Search = Search;
        }
        return userQuery;
    }

    private async Task<List<UserItemDto>> GetUsersList(UserQueryDto userQuery)
    {
        if (_orgService == null)
        {
            return [];
        }

        // Any exception from the list call is not caught here and goes up to FilterValuesChanged,
        // which then never resets _loading.
        var result = await _orgService.Api.User.ListAsync(userQuery);

        // An empty list is returned when the result is null or has no items. Otherwise users
        // already in the group are removed, so the grid only offers users who can still be added.
        if (result is not null && result.Items.Any())
        {
            return [.. result.Items.Where(user => !ExistingUserIds.Contains(user.UserId))];
        }
        else
        {
            return [];
        }
    }

    /// <summary>
    /// The sequence numbers are fixed constants tied to each call site, so Blazor's diffing can
    /// match frames between renders. They must stay unique and must not be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioOverlayDialog>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<MudCard>(2);
            dialog.AddAttribute(3, "ChildContent", (RenderFragment)RenderCard);
            dialog.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The card has three sections in order: a header with a title and a close button, content with
    /// filters and the grid, and the actions.
    /// </summary>
    private void RenderCard(RenderTreeBuilder card)
    {
        card.OpenComponent<MudCardHeader>(4);
        card.AddAttribute(5, "CardHeaderContent", (RenderFragment)RenderHeaderContent);
        card.AddAttribute(10, "CardHeaderActions", (RenderFragment)RenderHeaderActions);
        card.CloseComponent();

        card.OpenComponent<MudCardContent>(20);
        card.AddAttribute(21, "ChildContent", (RenderFragment)RenderContent);
        card.CloseComponent();

        card.OpenComponent<MudCardActions>(60);
        card.AddAttribute(61, "ChildContent", (RenderFragment)RenderActions);
        card.CloseComponent();
    }

    private void RenderHeaderContent(RenderTreeBuilder header)
    {
        header.OpenComponent<MudText>(6);
        header.AddComponentParameter(7, "Typo", Typo.h6);
        header.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Select Users")));
        header.CloseComponent();
    }

    private void RenderHeaderActions(RenderTreeBuilder actions)
    {
        actions.OpenComponent<MudTooltip>(11);
        actions.AddComponentParameter(12, "Text", "Close Lookup");
        actions.AddAttribute(14, "ChildContent", (RenderFragment)(tooltip =>
        {
            tooltip.OpenComponent<MudIconButton>(15);
            tooltip.AddComponentParameter(16, "Icon", Icons.Material.Filled.Close);
            // The close icon calls OnLookupClose, which cancels the dialog without saving.
            tooltip.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLookupClose));
            tooltip.AddComponentParameter(18, "Color", Color.Default);
            tooltip.CloseComponent();
        }));
        actions.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder content)
    {
        content.OpenComponent<AlsalioFilterGroup>(22);
        content.AddComponentParameter(23, "FilterItems", FilterItems);
        content.AddComponentParameter(24, "ClearGridStyle", "margin-top:32px; margin-left:10px");
        content.AddComponentParameter(25, "FilterValuesChanged", (Func<Dictionary<string, string>, Task>)FilterValuesChanged);
        // Stores the filter group instance after it renders, replacing any earlier reference.
        content.AddComponentReferenceCapture(26, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
        content.CloseComponent();

        // This fixed-height div is always emitted, and the progress bar is placed inside it only
        // while _loading is true.
        content.OpenElement(28, "div");
        content.AddAttribute(29, "style", "height: 4px; margin-top:8px");
        if (_loading)
        {
            content.OpenComponent<MudProgressLinear>(30);
            content.AddComponentParameter(31, "Color", Color.Primary);
            content.AddComponentParameter(32, "Indeterminate", true);
            content.CloseComponent();
        }
        content.CloseElement();

        content.OpenElement(34, "div");
        content.AddAttribute(35, "style", "max-height:615px;overflow:scroll;");
        content.OpenComponent<AlsalioDataGrid<UserItemDto>>(36);
        // The grid gets whatever UsersList holds at render time: the parameter value at first,
        // then the filtered results after each search.
        content.AddComponentParameter(37, "Items", UsersList);
        content.AddComponentParameter(38, "RowsPerPage", 10);
        content.AddComponentParameter(39, "CellHeight", 50);
        // Each selection change replaces _selectedUsers, and that list is what OnSave reads.
        content.AddComponentParameter(40, "OnSelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<UserItemDto>>(this, OnSelectedItemsChanged));
        content.AddAttribute(41, "AlsalioDataGridColumnTemplate", (RenderFragment)RenderColumns);
        content.CloseComponent();
        content.CloseElement();
    }

    private void RenderColumns(RenderTreeBuilder columns)
    {
        columns.OpenComponent<TemplateColumn<UserItemDto>>(42);
        columns.AddComponentParameter(43, "Title", "User");
        // The cell template draws each user's PictureUrl as a round 30×30 image.
        columns.AddAttribute(44, "CellTemplate", (RenderFragment<CellContext<UserItemDto>>)(context => image =>
        {
            image.OpenComponent<MudImage>(45);
            image.AddComponentParameter(46, "ObjectFit", ObjectFit.Cover);
            image.AddComponentParameter(47, "Src", context.Item.PictureUrl);
            image.AddComponentParameter(48, "Width", 30);
            image.AddComponentParameter(49, "Height", 30);
            image.AddComponentParameter(50, "Style", "border-radius: 100px");
            image.CloseComponent();
        }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<UserItemDto, string>>(52);
        columns.AddComponentParameter(53, "Property", (Expression<Func<UserItemDto, string>>)(x => x.Name));
        columns.AddComponentParameter(54, "Title", "Name");
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<UserItemDto, string>>(56);
        columns.AddComponentParameter(57, "Property", (Expression<Func<UserItemDto, string>>)(x => x.Email));
        columns.AddComponentParameter(58, "Title", "Email");
        columns.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder actions)
    {
        actions.OpenElement(62, "div");
        actions.AddAttribute(63, "class", "pa-2 mb-2");
        actions.OpenComponent<AlsalioProcessButton>(64);
        actions.AddComponentParameter(65, "ExceptionDetail", false);
        // Both this disabled flag and the error's visibility come from _errorMessage being
        // non-empty, so the button and the message always switch together.
        actions.AddComponentParameter(66, "Disabled", !string.IsNullOrEmpty(_errorMessage));
        actions.AddComponentParameter(67, "Text", "Add Users");
        actions.AddComponentParameter(68, "Color", Color.Primary);
        // The process button awaits OnSave and uses its bool result to decide whether to show the
        // success text.
        actions.AddComponentParameter(69, "OnClick", (Func<Task<bool>>)OnSave);
        actions.AddComponentParameter(70, "Success", "Saved successfully");
        actions.CloseComponent();
        actions.CloseElement();

        actions.OpenComponent<AlsalioErrorMessage>(72);
        actions.AddComponentParameter(73, "Message", _errorMessage);
        actions.AddComponentParameter(74, "Size", default(AlsalioErrorMessage.ErrorSize));
        actions.AddComponentParameter(75, "Visible", !string.IsNullOrEmpty(_errorMessage));
        actions.CloseComponent();
    }
}
