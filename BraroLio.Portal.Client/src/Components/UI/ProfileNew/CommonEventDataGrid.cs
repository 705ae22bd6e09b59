/*
 * Shows a searchable table of events for the user in DisplayUser, fetching rows through the
 * parent-supplied OnFetchEvents delegate. When parameters arrive with a UserIdentifier different
 * from the last one loaded, the list is cleared and fetched again with an empty search, and an
 * empty-result message is set. Parameter updates for the same user do not fetch again. Each change
 * in the AlsalioFilterGroup builds a new EventQueryDto from the filter values and fetches again
 * while a progress bar shows. Every query asks for page 1 with Options.MaxPageSize rows, and the
 * grid is given 10 rows per page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

[Authorize]
public class CommonEventDataGrid : ComponentBase
{
    [Inject] private AlsalioPortalService PortalService { get; set; }
    [Parameter] public required CommonUserProfile.UserDisplay DisplayUser { get; set; }

    /// <summary>
    /// The parent supplies this. It receives the query and returns the list to show, and is called
    /// on each user change and each filter change.
    /// </summary>
    [Parameter]
    public Func<EventQueryDto, Task<List<EventViewModel>>>? OnFetchEvents { get; set; }

    /// <summary>
    /// Each fetch replaces the list instead of changing it, so the grid receives a new Items
    /// reference.
    /// </summary>
    public required List<EventViewModel> EventList { get; set; } = [];
    private string Message {  get; set; }=string.Empty;
    /// <summary>
    /// The identifier of the last loaded user. OnParametersSetAsync compares against it so that a
    /// parent re-render with the same user does not fetch again.
    /// </summary>
    public string UserIdentifier { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "MaxWidth", "1200px");
        builder.AddComponentParameter(2, "MaxHeight", "750px");
        builder.AddComponentParameter(3, "MinHeight", "520px");
        builder.AddComponentParameter(4, "Class", "px-6");
        builder.AddAttribute(5, "ChildContent", new RenderFragment(paper =>
        {
            paper.OpenComponent<MudGrid>(6);
            paper.AddComponentParameter(7, "Spacing", 3);
            paper.AddComponentParameter(8, "Class", "mt-0");
            paper.AddAttribute(9, "ChildContent", new RenderFragment(grid =>
            {
                grid.OpenComponent<MudItem>(10);
                grid.AddComponentParameter(11, "sm", 12);
                grid.AddAttribute(12, "ChildContent", new RenderFragment(item =>
                {
                    item.OpenComponent<MudPaper>(13);
                    item.AddComponentParameter(14, "Class", "mt-2");
                    item.AddComponentParameter(15, "Elevation", 0);
                    item.AddComponentParameter(16, "Outlined", false);
                    item.AddAttribute(17, "ChildContent", new RenderFragment(content =>
                    {
                        content.OpenComponent<AlsalioFilterGroup>(18);
                        // ToEventQueryDto reads the "Search" entry of the values the group passes.
                        // This matches the Label of the single filter item.
                        content.AddComponentParameter(19, "FilterItems", FilterItems);
                        content.AddComponentParameter(20, "ClearGridStyle", "margin-top:32px; margin-left:10px");
                        content.AddComponentParameter(21, "FilterValuesChanged", new Func<Dictionary<string, string>, Task>(FilterValuesChanged));
                        content.AddComponentReferenceCapture(22, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
                        content.CloseComponent();

                        // The fixed 4px height keeps space for the progress bar, so the grid below
                        // does not move when the bar appears or disappears.
                        content.OpenElement(24, "div");
                        content.AddAttribute(25, "style", "height: 4px; margin-top:8px");
                        if (_loading)
                        {
                            content.OpenComponent<MudProgressLinear>(26);
                            content.AddComponentParameter(27, "Color", Color.Primary);
                            content.AddComponentParameter(28, "Indeterminate", true);
                            content.CloseComponent();
                        }
                        content.CloseElement();

                        content.OpenElement(30, "div");
                        content.AddAttribute(31, "style", "max-height:615px;overflow:scroll; overflow-x:hidden");
                        content.OpenComponent<AlsalioDataGrid<EventViewModel>>(32);
                        content.AddComponentParameter(33, "Items", EventList);
                        content.AddComponentParameter(34, "Selection", false);
                        content.AddComponentParameter(35, "RowsPerPage", 10);
                        content.AddAttribute(36, "AlsalioDataGridColumnTemplate", new RenderFragment(columns =>
                        {
                            columns.OpenComponent<TemplateColumn<EventViewModel>>(37);
                            // Sorting uses the raw Status value. The cell shows an icon and colour
                            // taken from IconHelper.GetIcon's tuple (Item1 icon, Item2 colour).
                            columns.AddComponentParameter(38, "SortBy", new Func<EventViewModel, object>(x => x.Status));
                            columns.AddComponentParameter(39, "Title", "Status");
                            columns.AddAttribute(40, "CellTemplate", new RenderFragment<CellContext<EventViewModel>>(context => cell =>
                            {
                                cell.OpenComponent<MudIcon>(41);
                                cell.AddComponentParameter(42, "Size", Size.Small);
                                cell.AddComponentParameter(43, "aria-label", "view");
                                cell.AddComponentParameter(44, "Icon", IconHelper.GetIcon(context.Item.Status).Item1);
                                cell.AddComponentParameter(45, "Color", IconHelper.GetIcon(context.Item.Status).Item2);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<EventViewModel, string>>(47);
                            columns.AddComponentParameter(48, "Property", (Expression<Func<EventViewModel, string>>)(x => x.EventId.ToString()));
                            // Sorting uses EventId itself instead of the displayed string, so the
                            // order follows the id's own type and not text order.
                            columns.AddComponentParameter(49, "SortBy", new Func<EventViewModel, object>(x => x.EventId));
                            columns.AddComponentParameter(50, "Title", "Event Id");
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<EventViewModel, string>>(52);
                            columns.AddComponentParameter(53, "Property", (Expression<Func<EventViewModel, string>>)(x => x.Entity));
                            columns.AddComponentParameter(54, "Title", "Entity");
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<EventViewModel, string>>(56);
                            columns.AddComponentParameter(57, "Property", (Expression<Func<EventViewModel, string>>)(x => x.OrgCode));
                            columns.AddComponentParameter(58, "Title", "Organization Code");
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<EventViewModel, string>>(60);
                            columns.AddComponentParameter(61, "Property", (Expression<Func<EventViewModel, string>>)(x => x.Description));
                            columns.AddComponentParameter(62, "Title", "Description");
                            columns.CloseComponent();

                            columns.OpenComponent<PropertyColumn<EventViewModel, string>>(64);
                            // In a custom format, "/" becomes the current culture's date
                            // separator. Output is day first with a 24-hour clock, such as 14:05.
                            columns.AddComponentParameter(65, "Property", (Expression<Func<EventViewModel, string>>)(x => x.TimeStamp.Value.ToString("dd/MM/yyyy HH:mm")));
                            columns.AddComponentParameter(66, "Title", "Time Stamp");
                            columns.CloseComponent();
                        }));
                        content.CloseComponent();
                        // Message is only set in OnParametersSetAsync. If the first load for a
                        // user returned rows, a later empty filter result shows an empty grid with
                        // no alert. If the first load was empty, the alert returns each time a
                        // filter gives no rows.
                        if (!EventList.Any() && !string.IsNullOrEmpty(Message))
                        {
                            content.OpenComponent<AlsalioAlert>(67);
                            content.AddComponentParameter(68, "Severity", Severity.Info);
                            content.AddAttribute(69, "ChildContent", new RenderFragment(alert => alert.AddContent(70, Message)));
                            content.CloseComponent();
                        }
                        content.CloseElement();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Clearing the list before the awaited fetch means the render during the await shows an
        // empty grid instead of the previous user's events. The stored identifier and the query
        // are reset first, so the search starts empty for the new user.
        if(DisplayUser.UserIdentifier != UserIdentifier)
        {
            this.UserIdentifier = DisplayUser.UserIdentifier;
            EventList = new();
            _eventQuery = ToEventQueryDto(new Dictionary<string, string>() { { "Search", string.Empty } });
            EventList = await OnFetchEvents(_eventQuery);
            Message = !EventList.Any() ? "No events to display for this user" : string.Empty;
            StateHasChanged();
        }
        await base.OnParametersSetAsync();
    }

    private AlsalioFilterGroup _alsalioFilterGroupRef;

    /// <summary>
    /// This starting value is replaced by OnParametersSetAsync or FilterValuesChanged before any
    /// fetch uses it.
    /// </summary>
    private EventQueryDto _eventQuery = new EventQueryDto
    {
        PageNum = 1,
        PageSize = Options.MaxPageSize
    };
    /// <summary>
    /// The item's own ValuesChanged only writes to the console. Fetching happens in the group-level
    /// FilterValuesChanged.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new List<AlsalioFilterItem>
    {
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.Textbox,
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
    /// <summary>
    /// _loading is set before the await so the render during the fetch shows the progress bar. The
    /// final StateHasChanged hides the bar and shows the new list.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _loading = true;
        _eventQuery = ToEventQueryDto(values);
        EventList = await OnFetchEvents(_eventQuery);
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Each call builds a fresh query, so every search goes back to page 1. The dictionary must
    /// contain "Search", or the indexer throws KeyNotFoundException. A null value leaves Search
    /// unset, and any other string, including empty, is copied as it is.
    /// </summary>
    private EventQueryDto ToEventQueryDto(Dictionary<string, string> filterItems)
    {
        var query = new EventQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };
        var search = filterItems["Search"];
        if (search != null)
        {
            query.Search = search;
        }

        return query;
    }

    private bool _loading = false;
}
