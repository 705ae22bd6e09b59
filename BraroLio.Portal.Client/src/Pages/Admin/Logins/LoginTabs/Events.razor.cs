/*
 * Shows one user's events in a paged, sortable grid within an admin login tab. On init the grid
 * gets a data callback and a detail callback. The grid calls GetTableDataAsync with its table
 * state and filters, which builds a query for UserData's identifier, fetches one page and maps the
 * results. Opening a row navigates to that event's detail page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;

namespace BraroLio.Portal.Client.Pages.Admin.Logins.LoginTabs;

[Authorize]
public partial class Events : MenuPageComponentBase
{ 
    [Parameter] public UserViewModel UserData { get; set; } = new();
    
    private AlsalioGridPageParameters<EventViewModel> _gridPageParameters;

    protected override Task OnInitializedAsync()
    {
        _gridPageParameters = new()
        {
            ServerDataApiAsync = GetTableDataAsync,
            DetailAsync = GoToDetails
        };
        return base.OnInitializedAsync();
    }

    private async Task<TableData<EventViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        if (string.IsNullOrWhiteSpace(state.SortLabel))
        {
            // If the grid sends no sort column, newest events are listed first.
            state.SortLabel = "TimeStamp";
            state.SortDirection = SortDirection.Descending;
        }

        var query = filterItems.ToEventQueryDto(state);
        // This is set after the query is built, so the list always uses this tab's user, whatever
        // the filters hold.
        query.UserIdentifier = UserData.UserIdentifier;
        var response = await PortalService?.Core.Event.ListAsync(query)!;
        var viewModels = response.Items.Select(r => r.ToEventViewModel()).ToList();
        if (viewModels.Any())
        {
            StateHasChanged();
        }
        return new TableData<EventViewModel>
        {
            Items = viewModels,
            TotalItems = response.TotalCount
        };
    }

    private Task GoToDetails(int? eventId)
    {
        // A row without an id does nothing instead of going to a broken route.
        if (eventId == null) return Task.CompletedTask;
        // Go to Event Details
        NavManager?.NavigateTo($"/Core/Events/{eventId}");
        return Task.CompletedTask;
    }
    private Task GoToDetails(EventViewModel resource)
    {
        return resource != null ? GoToDetails(resource.EventId) : Task.CompletedTask;
    }
}
