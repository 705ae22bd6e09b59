/*
 * Shows an organization's events in a server-paged, sortable grid, and only authenticated users in
 * the admin role can open it. On initialization the page builds the grid parameters, wiring in the
 * data callback and the detail navigation. The grid then calls GetTableDataAsync with its table
 * state and filters; that method picks a default sort, queries the portal service for the route's
 * org and maps the results to view models. The render tree is built by hand: a permission-checking
 * wrapper for Read on the event resource, a container, and the grid with header and row templates.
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
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using UserRoles = BraroLio.Portal.Model.Constants.IdentityConstants.RoleName;

namespace BraroLio.Portal.Client.Pages.Admin.OrgEvents;

/// <summary>
/// Both Authorize attributes apply together, so a user must be signed in and also hold the admin
/// role.
/// </summary>
[Route("/Org/{OrgCode}/Events")]
[Authorize]
[Authorize(Roles = $"{nameof(UserRoles.AlsalioAdmin)}")]
[Layout(typeof(MainLayout))]
public class OrgEvents : MenuPageComponentBase
{
    /// <summary>
    /// This is assigned before the first await in OnInitializedAsync, so it is already set when the
    /// first render passes it to the grid.
    /// </summary>
    AlsalioGridPageParameters<EventViewModel> _gridPageParameters = null!;
    protected override async Task OnInitializedAsync()
    {
        _gridPageParameters = new AlsalioGridPageParameters<EventViewModel>()
        {
            ServerDataApiAsync = GetTableDataAsync,
            DetailAsync = GoToDetails,
        };
        
        await base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Skips the first render, so on every later render the breadcrumb is replaced and then
        // hidden.
        if (!firstRender)
        {
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
            {
                new("Home", href: $"/Org/{AppNotifier?.CurrentOrgCode}/Home", disabled: false),
                new("Admin", href: null, disabled: true),
                new("Org Events", href: null, disabled: true),
            });

            AppNotifier?.SetBreadcrumbVisibility(false);
        }
        
        return base.OnAfterRenderAsync(firstRender);
    }

    private async Task<TableData<EventViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        // With no sort chosen, the grid shows the newest TimeStamp first. The state object itself
        // is changed, so the query built below sorts the same way.
        if (string.IsNullOrWhiteSpace(state.SortLabel))
        {
            state.SortLabel = nameof(EventViewModel.TimeStamp);
            state.SortDirection = SortDirection.Descending;
        }

        var searchCommand = filterItems.ToEventQueryDto(state);
        // Filters, paging and sort are sent to the org-scoped event service; TotalCount lets the
        // grid page beyond the items returned.
        var result = await PortalService!.Org[OrgCode].Event.ListAsync(searchCommand);
        var models = result.Items.Select(r => r.ToEventViewModel()).ToList();
        
        // The page re-renders only when this batch has rows.
        if (models.Any())
            StateHasChanged();

        return new TableData<EventViewModel>
        {
            Items = models,
            TotalItems = result.TotalCount
        };
    }

    /// <summary>
    /// The settings button calls this overload with the raw id; the model overload below is the
    /// grid's detail callback.
    /// </summary>
    private Task GoToDetails(int eventId)
    {
        NavManager?.NavigateTo($"/Org/{OrgCode}/Events/{eventId}");
        return Task.CompletedTask;
    }

    private Task GoToDetails(EventViewModel eventModel)
    {
        return GoToDetails(eventModel.EventId);
    }

    /// <summary>
    /// Sequence numbers are fixed literals so that render diffing stays stable; the helpers use the
    /// numbers after their base, so bases are spaced to avoid overlap.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/core/event");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(secureBuilder =>
        {
            secureBuilder.OpenComponent<AlsalioContainer>(5);
            secureBuilder.AddAttribute(6, "ChildContent", (RenderFragment)RenderGrid);
            secureBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioGridPage<EventViewModel>>(7);
        builder.AddComponentParameter(8, "Title", "Org Events");
        builder.AddComponentParameter(9, "GridPageParameters", _gridPageParameters);
        builder.AddComponentParameter(11, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)RenderHeaders);
        builder.AddComponentParameter(38, "AlsalioGridPageRowContentTemplate",
            (RenderFragment<EventViewModel>)(eventViewModel => rowBuilder => RenderRow(rowBuilder, eventViewModel)));
        builder.CloseComponent();
    }

    private static void RenderHeaders(RenderTreeBuilder builder)
    {
        // Each header uses up to three sequence numbers (12, 13, 14), so bases step by four.
        // Status sorts by the label "Level".
        AddColumnHeader(builder, 12, "Status", "Level");
        AddColumnHeader(builder, 16, "Event Id", "EventId");
        AddColumnHeader(builder, 20, "Login User", "LoginUser");
        AddColumnHeader(builder, 24, "Entity", "Entity");
        AddColumnHeader(builder, 28, "Description", "Description");
        AddColumnHeader(builder, 32, "Time Stamp", "TimeStamp");
        // Settings passes no sort label, so this column has no sort label parameter.
        AddColumnHeader(builder, 36, "Settings");
    }

    private static void AddColumnHeader(RenderTreeBuilder builder, int sequence, string title, string? sortLabel = null)
    {
        builder.OpenComponent<AlsalioGridTh<EventViewModel>>(sequence);
        builder.AddComponentParameter(sequence + 1, "ColumnTitle", title);
        if (sortLabel != null)
            builder.AddComponentParameter(sequence + 2, "SortLabel", sortLabel);
        builder.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder builder, EventViewModel eventViewModel)
    {
        // The status is turned into an icon and colour, which are shown in place of text.
        var (icon, iconColor) = IconHelper.GetIcon(eventViewModel.Status);
        builder.OpenComponent<AlsalioGridTd>(39);
        builder.AddComponentParameter(40, "DataLabel", "Status");
        builder.AddComponentParameter(41, "DataValue", icon);
        builder.AddComponentParameter(42, "IconColor", iconColor);
        builder.AddComponentParameter(43, "DataType", AlsalioGridPageColumnType.Icon);
        builder.CloseComponent();

        // AddCell uses four sequence numbers per cell (45 to 48), so bases step by five.
        AddCell(builder, 45, "EventId", Convert.ToString(eventViewModel.EventId), AlsalioGridPageColumnType.Number);
        AddCell(builder, 50, "LoginUser", eventViewModel.LoginUser, AlsalioGridPageColumnType.String);
        AddCell(builder, 55, "Entity", eventViewModel.Entity, AlsalioGridPageColumnType.String);
        AddCell(builder, 60, "Description", eventViewModel.Description, AlsalioGridPageColumnType.String);
        // A missing TimeStamp gives a null cell value instead of a formatted date.
        AddCell(builder, 65, "TimeStamp", eventViewModel.TimeStamp?.ToAlsalioLocalDateAndTime(), AlsalioGridPageColumnType.String);

        builder.OpenComponent<AlsalioGridTd>(70);
        builder.AddComponentParameter(71, "DataLabel", "Settings");
        builder.AddComponentParameter(72, "DataType", AlsalioGridPageColumnType.IconButton);
        builder.AddComponentParameter(73, "DataValue", eventViewModel.EventId.ToString());
        // The cast picks the int overload of GoToDetails, matching the handler's parameter type.
        builder.AddComponentParameter(74, "OnSettingClick", (Func<int, Task>)GoToDetails);
        builder.CloseComponent();
    }

    private static void AddCell(RenderTreeBuilder builder, int sequence, string label, string? value, AlsalioGridPageColumnType type)
    {
        builder.OpenComponent<AlsalioGridTd>(sequence);
        builder.AddComponentParameter(sequence + 1, "DataLabel", label);
        builder.AddComponentParameter(sequence + 2, "DataValue", value);
        builder.AddComponentParameter(sequence + 3, "DataType", type);
        builder.CloseComponent();
    }
}
