/*
 * Shows a sortable, paged grid of one user's events inside a page that is rendered through
 * AlsalioSecurePage with read permission on "/org/user". OnInitializedAsync gives the grid two
 * callbacks: GetTableDataAsync, which the grid calls to fetch each page, and GoToDetails, for an
 * opened row. A fetch turns the grid's TableState and filter items into an event query, narrows it
 * to UserDataViewModel.UserIdentifier, sends it through PortalService for the current org and maps
 * the results to view models. The render tree is built by hand, and the header and row helpers
 * take a base sequence number and use the numbers just after it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Users.UserTabs;

[Authorize]
public class Events:MenuPageComponentBase
{
    #region Private Properties

    /// <summary>
    /// Set in OnInitializedAsync, which runs before the first render, so the grid receives a filled
    /// value.
    /// </summary>
    private AlsalioGridPageParameters<EventViewModel>? _gridPageParameters { get; set; }

    #endregion
    #region Public Properties

    /// <summary>
    /// The user whose events are listed; its UserIdentifier is copied into every query.
    /// </summary>
    [Parameter] public UserViewModel UserDataViewModel { get; set; } = new UserViewModel();

    #endregion
    #region Lifecycle

    protected override Task OnInitializedAsync()
    {
        // DetailAsync binds to whichever GoToDetails overload matches its delegate type.
        _gridPageParameters = new AlsalioGridPageParameters<EventViewModel>
        {
            ServerDataApiAsync = GetTableDataAsync,
            DetailAsync = GoToDetails
        };

        return base.OnInitializedAsync();
    }

    #endregion
    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so that Blazor's diff matches the same frames on
        // every render.
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/user");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageBuilder =>
        {
            pageBuilder.OpenComponent<AlsalioGridPage<EventViewModel>>(5);
            pageBuilder.AddComponentParameter(6, "Title", "Events");
            pageBuilder.AddComponentParameter(7, "GridPageParameters", _gridPageParameters);
            // RenderHeader uses sequences 10 to 28 (five headers at bases 10 to 26, each using
            // base to base+2), so 29 is free for the row template.
            pageBuilder.AddComponentParameter(9, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)RenderHeader);
            pageBuilder.AddComponentParameter(29, "AlsalioGridPageRowContentTemplate",
                (RenderFragment<EventViewModel>)(eventViewModel => rowBuilder => RenderRow(rowBuilder, eventViewModel)));
            pageBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Header bases are spaced four apart while each header uses three numbers, so no two headers
    /// share a sequence.
    /// </summary>
    private static void RenderHeader(RenderTreeBuilder builder)
    {
        // The sort label is what comes back in TableState.SortLabel; "TimeStamp" matches the
        // default sort in GetTableDataAsync.
        AddColumnHeader(builder, 10, "Status", "Level");
        AddColumnHeader(builder, 14, "Event Id", "EventId");
        AddColumnHeader(builder, 18, "Entity", "Entity");
        AddColumnHeader(builder, 22, "Description", "Description");
        AddColumnHeader(builder, 26, "Time Stamp", "TimeStamp");
    }

    private static void RenderRow(RenderTreeBuilder builder, EventViewModel eventViewModel)
    {
        // Item1 is the icon value shown in the cell and Item2 is its colour.
        var statusIcon = IconHelper.GetIcon(eventViewModel.Status);

        // Built directly rather than through AddColumnValue because it needs the extra IconColor
        // parameter; it uses sequences 30 to 34.
        builder.OpenComponent<AlsalioGridTd>(30);
        builder.AddComponentParameter(31, "DataLabel", "Status");
        builder.AddComponentParameter(32, "DataValue", statusIcon.Item1);
        builder.AddComponentParameter(33, "IconColor", statusIcon.Item2);
        builder.AddComponentParameter(34, "DataType", AlsalioGridPageColumnType.Icon);
        builder.CloseComponent();

        // Bases 36, 41, 46 and 51 are spaced five apart and AddColumnValue uses base to base+3, so
        // the last cell ends at 54.
        AddColumnValue(builder, 36, "EventId", Convert.ToString(eventViewModel.EventId), AlsalioGridPageColumnType.Number);
        AddColumnValue(builder, 41, "Entity", eventViewModel.Entity, AlsalioGridPageColumnType.String);
        AddColumnValue(builder, 46, "Description", Convert.ToString(eventViewModel.Description), AlsalioGridPageColumnType.String);
        // A null TimeStamp gives a null DataValue; "f" is the current culture's long date with
        // short time.
        AddColumnValue(builder, 51, "TimeStamp", eventViewModel.TimeStamp?.ToString("f"), AlsalioGridPageColumnType.String);
    }

    private static void AddColumnHeader(RenderTreeBuilder builder, int sequence, string columnTitle, string sortLabel)
    {
        builder.OpenComponent<AlsalioGridTh<EventViewModel>>(sequence);
        builder.AddComponentParameter(sequence + 1, "ColumnTitle", columnTitle);
        builder.AddComponentParameter(sequence + 2, "SortLabel", sortLabel);
        builder.CloseComponent();
    }

    private static void AddColumnValue(RenderTreeBuilder builder, int sequence, string dataLabel, string? dataValue, AlsalioGridPageColumnType dataType)
    {
        builder.OpenComponent<AlsalioGridTd>(sequence);
        builder.AddComponentParameter(sequence + 1, "DataLabel", dataLabel);
        builder.AddComponentParameter(sequence + 2, "DataValue", dataValue);
        builder.AddComponentParameter(sequence + 3, "DataType", dataType);
        builder.CloseComponent();
    }

    #endregion
    #region Private Methods

    private async Task<TableData<EventViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        // With no column chosen, the grid shows the newest first. The state object itself is
        // changed so the sort is carried into the query built next.
        if (string.IsNullOrWhiteSpace(state.SortLabel))
        {
            state.SortLabel = $"TimeStamp";
            state.SortDirection = SortDirection.Descending;
        }

        var dtoQuery = filterItems.ToEventQueryDto(state);
        dtoQuery.UserIdentifier = UserDataViewModel.UserIdentifier;
        var dataFromServices = await PortalService!.Org[OrgCode]!.Event!.ListAsync(dtoQuery);

        // Only the current page of rows comes back here.
        var items = dataFromServices.Items.Select(r => r.ToEventViewModel()).ToList();
        if (items.Any())
        {
            // A re-render is requested only when the page has rows; an empty page skips it.
            StateHasChanged();
        }

        return new TableData<EventViewModel>
        {
            Items = items,
            TotalItems = dataFromServices.TotalCount,
        };
    }

    /// <summary>
    /// A null id does nothing. For example, org code "abc" and event 7 navigate to
    /// "/Org/abc/Events/7".
    /// </summary>
    private Task GoToDetails(string orgCode, int? eventId)
    {
        if (eventId != null)
        {
            NavManager?.NavigateTo($"/Org/{orgCode}/Events/{eventId}");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// A null row completes at once without navigating.
    /// </summary>
    private Task GoToDetails(EventViewModel? resource)
    {
        if (resource != null)
        {
            return GoToDetails(resource.OrgCode, resource.EventId);
        }

        return Task.CompletedTask;
    }

    #endregion
}
