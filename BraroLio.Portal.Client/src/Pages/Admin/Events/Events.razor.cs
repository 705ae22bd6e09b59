/*
 * Shows an admin-only page that lists events from the portal API in a paged grid, with a filter
 * group, a search button and a "Load more" link. After the first render finds no rows,
 * OnAfterRenderAsync loads page 1 through GetGridItems, which sends the shared _query to
 * PortalService.Core.Event.ListAsync and updates the paging fields from the response. A filter
 * change only rebuilds _query and sets _queryChanged; rows are fetched again when the search
 * button runs OnLookupItems, or when OnLoadMore sees the changed query and starts over from page
 * 1. BuildRenderTree draws a progress bar while _loading is set, and an animation until the first
 * call succeeds. After that it draws a toolbar with the row count and the data grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Events;

/// <summary>
/// Blazor combines the two Authorize attributes, so a user must be signed in and also hold the
/// "AlsalioAdmin" role.
/// </summary>
[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
[Layout(typeof(MainLayout))]
[Route("/Orgs/Events")]
public class Events : MenuPageComponentBase
{
    /// <summary>
    /// Assigned by the component reference capture inside BuildRenderTree each time the filter
    /// group is rendered.
    /// </summary>
    private AlsalioFilterGroup _alsalioFilterGroupRef = default!;
    private bool _loading;
    /// <summary>
    /// _totalPage and _currentPage copy TotalPages and PageNum from the last successful ListAsync
    /// response; OnLoadMore builds the next page number from _currentPage.
    /// </summary>
    private int _totalPage;
    private int _currentPage;
    /// <summary>
    /// True whenever the last response's total pages differ from its page number. For example, 3
    /// pages on page 1 gives true, and 3 pages on page 3 gives false.
    /// </summary>
    private bool _showLoadMore;
    /// <summary>
    /// Set by FilterValuesChanged and cleared by OnLookupItems; it tells OnLoadMore that the loaded
    /// rows belong to an older query.
    /// </summary>
    private bool _queryChanged;
    private List<EventViewModel> _items = new List<EventViewModel>();
    /// <summary>
    /// Stays true until ListAsync first returns without throwing, so the animation stays up while
    /// every request fails.
    /// </summary>
    private bool _isFirstLoad = true;
    private string _selectedEventNumber = string.Empty;

    /// <summary>
    /// OnAfterRenderAsync runs after every render, and the StateHasChanged below causes another
    /// render. Without this flag, a query that returns no events would leave _items empty and fetch
    /// again forever.
    /// </summary>
    private bool _fetchedData;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, on the first render that finds no rows, rather than on firstRender alone.
        if (_items.Count == 0 && !_fetchedData)
        {
            _loading = true;
            _query.PageNum = 1;
            _items = await GetGridItems();
            _loading = false;
            _fetchedData = true;
            // Changes made in OnAfterRenderAsync do not redraw on their own, so the loaded rows
            // and cleared bar need an explicit re-render.
            StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    #region Filter

    /// <summary>
    /// Shared query used by every fetch; paging changes PageNum in place, and FilterValuesChanged
    /// replaces the whole object.
    /// </summary>
    private EventQueryDto _query = new EventQueryDto() { PageNum = 1, PageSize = Options.MaxPageSize };

    /// <summary>
    /// ToQueryDto looks up "Search", "Timestamp" and "Status" as dictionary keys, the same strings
    /// as these labels. Renaming a label without changing ToQueryDto would break that lookup.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new()
    {
        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.Text,
            Label = "Search",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Search: " + value);
                return Task.CompletedTask;
            },
            Width = 3
        },
        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.DateRange,
            Label = "Timestamp",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Timestamp: " + value);
                return Task.CompletedTask;
            },
            GridStyle = "padding:28px 12px 12px 12px",
            Width = 3
        },
        new AlsalioFilterItem()
        {
            FilterType = AlsalioFilterType.AutocompleteList,
            Label = "Status",
            ValuesChanged = (value) =>
            {
                Console.WriteLine("Timestamp: " + value);
                return Task.CompletedTask;
            },
            DataList = new List<string>()
            {
                "Information",
                "Warning",
                "Error",
            },
            GridStyle = "padding:28px 12px 12px 12px",
            Width = 3
        }
    };

    /// <summary>
    /// Does not fetch: it only swaps in the new query and marks it as changed. The rows stay those
    /// of the old query until the search button is pressed or "Load more" restarts from page 1.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string?>? values)
    {
        // The new DTO starts at PageNum 1, but _currentPage still holds the old response's page;
        // _queryChanged keeps OnLoadMore from adding pages of the new query to rows of the old
        // one.
        _query = ToQueryDto(values!);
        _queryChanged = true;
        StateHasChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Builds a fresh DTO each time, at page 1 and the maximum page size. Indexing the dictionary
    /// throws KeyNotFoundException if any of the three keys is absent, so the filter group must
    /// supply all of them. A null or empty value leaves the matching property unset.
    /// </summary>
    private static EventQueryDto ToQueryDto(Dictionary<string, string?> filterItems)
    {
        var queryDto = new EventQueryDto()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };
        var searchItem = filterItems["Search"];

        var dateRangeFilterItem = filterItems["Timestamp"];

        var statusItem = filterItems["Status"];

        if (!string.IsNullOrEmpty(searchItem))
        {
            queryDto.Search = searchItem;
        }

        if (!string.IsNullOrEmpty(statusItem))
        {
            queryDto.Level = statusItem;
        }

        // Without a date range, FromDate and ToDate keep their defaults and the DTO is returned
        // early.
        if (string.IsNullOrEmpty(dateRangeFilterItem)) return queryDto;
        // The range string must contain a semicolon, or index 1 is out of range. For example,
        // "[a;b]" becomes ["a", "b"], giving FromDate "a" and ToDate "b".
        var fromDateToDate = GetFromDateToDate(dateRangeFilterItem);
        queryDto.FromDate = fromDateToDate[0];
        queryDto.ToDate = fromDateToDate[1];
        return queryDto;
    }

    private static string[] GetFromDateToDate(string? dateRangeFilterItem)
    {
        // Trim drops every leading and trailing bracket, and Split keeps every piece, so extra
        // semicolons give more than two parts, of which ToQueryDto uses the first two.
        return dateRangeFilterItem!.Trim('[', ']').Split(';');
    }

    #endregion

    /// <summary>
    /// Search button handler. It replaces the rows with page 1 of the current query and clears
    /// _queryChanged. It is passed as an Action, so nothing awaits it; the StateHasChanged at the
    /// end redraws once the fetch finishes.
    /// </summary>
    private async void OnLookupItems()
    {
        _queryChanged = false;
        _loading = true;
        _query.PageNum = 1;
        _items = await GetGridItems();
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Returns the mapped rows of one page, or an empty list when TotalCount is not positive. If
    /// ListAsync throws, the message is logged and an empty list is returned. The paging fields and
    /// _isFirstLoad then keep their previous values.
    /// </summary>
    private async Task<List<EventViewModel>> GetGridItems()
    {
        var entityViewModels = new List<EventViewModel>();
        try
        {
            var apiResult = await PortalService.Core.Event.ListAsync(_query);
            _totalPage = apiResult!.TotalPages;
            _currentPage = apiResult.PageNum;
            _showLoadMore = !(_totalPage == _currentPage);

            if (apiResult.TotalCount > 0)
            {
                // Each API item becomes a grid row through the ToEventViewModel extension.
                entityViewModels = apiResult.Items!.Select(r => r.ToEventViewModel()).ToList();
            }

            _isFirstLoad = false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        return entityViewModels;
    }

    /// <summary>
    /// "Load more" handler. It appends the next page to the rows already shown, or restarts from
    /// page 1 after a filter change.
    /// </summary>
    private async void OnLoadMore()
    {
        // After a filter change the rows no longer match the query, so start again from page 1.
        if (_queryChanged)
        {
            // OnLookupItems is not awaited here; it sets _loading and redraws on its own.
            OnLookupItems();
            return;
        }
        _loading = true;
        // The next page comes from the last response's page number, not from _query.PageNum, so it
        // follows what the server actually returned.
        _query.PageNum = _currentPage + 1;
        var entityViewModels = await GetGridItems();
        // When the fetch fails, GetGridItems returns an empty list, so the rows already shown stay
        // as they are.
        _items = _items.Concat(entityViewModels).ToList();
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Builds the detail route for one event, for example event 42 gives "/Orgs/Events/42".
    /// </summary>
    private string GoToDetails(int eventId)
    {
        return $"/Orgs/Events/{eventId}";
    }

    /// <summary>
    /// Builds the page's UI in code. The integer passed with each frame is its sequence number,
    /// which Blazor uses to match frames between renders. These numbers must stay fixed and unique
    /// for each position, also inside the if and else branches.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AlsalioContainer>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<AlsalioBreadCrumbAuto>(2);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(3, "\r\n    ");
            __builder2.OpenComponent<AlsalioPageTitle>(4);
            __builder2.AddComponentParameter(5, "Title", "Events");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(6, "\r\n    ");
            __builder2.OpenComponent<MudPaper>(7);
            __builder2.AddComponentParameter(8, "Style", "padding: 20px; margin-top: 20px;");
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenComponent<AlsalioFilterGroup>(10);
                // The filter group reports its values through FilterValuesChanged, which only
                // rebuilds _query.
                __builder3.AddComponentParameter(11, "FilterValuesChanged", new Func<Dictionary<string, string?>?, Task>(this.FilterValuesChanged));
                __builder3.AddComponentParameter(12, "FilterItems", FilterItems);
                __builder3.AddComponentParameter(13, "ClearGridStyle", "margin-top:32px; margin-left:10px");
                __builder3.AddAttribute(14, "AlsalioGridFilterGroupActionsTemplate", (RenderFragment)((__builder4) => {
                    __builder4.OpenComponent<MudPaper>(15);
                    __builder4.AddComponentParameter(16, "Elevation", 0);
                    __builder4.AddComponentParameter(17, "Style", "margin:24px 0; padding: 12px 0 0 0 ");
                    __builder4.AddAttribute(18, "ChildContent", (RenderFragment)((__builder5) => {
                        __builder5.OpenComponent<MudButton>(19);
                        // EventCallback re-renders the page when the Action returns, before the
                        // fetch inside OnLookupItems has finished. The later StateHasChanged in
                        // that method shows the results.
                        __builder5.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(OnLookupItems)));
                        __builder5.AddComponentParameter(21, "Variant", Variant.Filled);
                        __builder5.AddComponentParameter(22, "Color", Color.Primary);
                        __builder5.AddAttribute(23, "ChildContent", (RenderFragment)((__builder6) => {
                            __builder6.AddContent(24, "Search up Events");

                        }
                        ));
                        __builder5.CloseComponent();

                    }
                    ));
                    __builder4.CloseComponent();

                }
                ));
                // Stores the filter group instance in _alsalioFilterGroupRef whenever it renders.
                __builder3.AddComponentReferenceCapture(25, (value) => {
                    _alsalioFilterGroupRef = (AlsalioFilterGroup)value;
                }
                );
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(26, "\r\n        ");
                __builder3.OpenElement(27, "div");
                // The fixed 4px box reserves room for the progress bar, so the content below does
                // not shift when _loading changes.
                __builder3.AddAttribute(28, "style", "height: 4px");
                if (_loading)
                {
                    __builder3.OpenComponent<MudProgressLinear>(29);
                    __builder3.AddComponentParameter(30, "Color", Color.Primary);
                    __builder3.AddComponentParameter(31, "Indeterminate", true);
                    __builder3.CloseComponent();
                }
                __builder3.CloseElement();
                // Until the first successful fetch, the animation takes the place of the toolbar
                // and grid.
                if (_isFirstLoad)
                {
                    __builder3.AddMarkupContent(32, "<div style=\"width: 100%\"><dotlottie-player src=\"https://lottie.host/009910a7-88f6-4a5f-aedb-b98bc8df970b/2DKk4oM87K.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 700px; height: 700px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>");
                }
                else
                {
                    __builder3.OpenComponent<MudPaper>(33);
                    __builder3.AddComponentParameter(34, "Style", "margin-bottom: 5px;");
                    __builder3.AddAttribute(35, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudToolBar>(36);
                        __builder4.AddComponentParameter(37, "Dense", true);
                        __builder4.AddComponentParameter(38, "Style", "padding:0 5px; background-color: var(--mud-palette-background-grey)");
                        __builder4.AddAttribute(39, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.OpenElement(40, "div");
                            __builder5.AddAttribute(41, "style", "padding: 14px; display: flex");
                            __builder5.OpenComponent<MudIcon>(42);
                            __builder5.AddComponentParameter(43, "Size", Size.Small);
                            __builder5.AddComponentParameter(44, "Style", "margin:4px 10px 0 0");
                            __builder5.AddComponentParameter(45, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 10.5c-.83 0-1.5.67-1.5 1.5s.67 1.5 1.5 1.5 1.5-.67 1.5-1.5-.67-1.5-1.5-1.5zm0-6c-.83 0-1.5.67-1.5 1.5S3.17 7.5 4 7.5 5.5 6.83 5.5 6 4.83 4.5 4 4.5zm0 12c-.83 0-1.5.68-1.5 1.5s.68 1.5 1.5 1.5 1.5-.68 1.5-1.5-.67-1.5-1.5-1.5zM7 19h14v-2H7v2zm0-6h14v-2H7v2zm0-8v2h14V5H7z\"/>");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(46, "\r\n                            ");
                            __builder5.OpenComponent<AlsalioText>(47);
                            __builder5.AddComponentParameter(48, "ThemeColor", this.Theme?.PaletteLight.TextSecondary);
                            __builder5.AddComponentParameter(49, "Style", "margin-top: 2px");
                            __builder5.AddComponentParameter(50, "FontWeight", new BraroLio.Portal.Model.Enums.TextFontWeight?(TextFontWeight.SemiBold));
                            __builder5.AddAttribute(51, "ChildContent", (RenderFragment)((__builder6) => {
                                // Counts the rows loaded so far, not the server's total count, so
                                // the number grows with each "Load more".
                                __builder6.AddContent(52, _items.Count);
                                __builder6.AddContent(53, " Events");

                            }
                            ));
                            __builder5.CloseComponent();
                            // The link appears only while _showLoadMore is true, which
                            // GetGridItems sets after each successful fetch.
                            if (_showLoadMore)
                            {
                                __builder5.OpenComponent<MudLink>(54);
                                __builder5.AddComponentParameter(55, "Style", "margin: 2px 0 0 10px");
                                __builder5.AddComponentParameter(56, "Color", Color.Primary);
                                __builder5.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(OnLoadMore)));
                                __builder5.AddAttribute(58, "ChildContent", (RenderFragment)((__builder6) => {
                                    __builder6.AddContent(59, "Load more");

                                }
                                ));
                                __builder5.CloseComponent();
                            }
                            __builder5.CloseElement();

                        }
                        ));
                        __builder4.CloseComponent();

                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(60, "\r\n            ");
                    __builder3.OpenComponent<AlsalioDataGrid<EventViewModel>>(61);
                    // Each fetch assigns a new list to _items, and the grid gets that new instance
                    // on the next render.
                    __builder3.AddComponentParameter(62, "Items", _items);
                    __builder3.AddComponentParameter(63, "Selection", false);
                    __builder3.AddAttribute(64, "AlsalioDataGridColumnTemplate", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.TemplateColumn<EventViewModel>>(65);
                        __builder4.AddComponentParameter(66, "SortBy", (Func<EventViewModel, object?>)(x => x.Status));
                        __builder4.AddComponentParameter(67, "Title", "Status");
                        __builder4.AddAttribute(68, "CellTemplate", (RenderFragment<MudBlazor.CellContext<EventViewModel>>)((context) => (__builder5) => {
                            __builder5.OpenComponent<MudIcon>(69);
                            // IconHelper.GetIcon returns a pair: the icon in Item1 and its color
                            // in Item2. It is called once for each of the two parameters.
                            __builder5.AddComponentParameter(70, "Icon", IconHelper.GetIcon(context.Item.Status).Item1);
                            __builder5.AddComponentParameter(71, "Color", IconHelper.GetIcon(context.Item.Status).Item2);
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(72, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.PropertyColumn<EventViewModel, string>>(73);
                        __builder4.AddComponentParameter(74, "Property", (System.Linq.Expressions.Expression<Func<EventViewModel, string>>)(x => x.LoginUser));
                        __builder4.AddComponentParameter(75, "Title", "Login User");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(76, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.PropertyColumn<EventViewModel, string>>(77);
                        __builder4.AddComponentParameter(78, "Property", (System.Linq.Expressions.Expression<Func<EventViewModel, string>>)(x => x.Entity));
                        __builder4.AddComponentParameter(79, "Title", "Entity");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(80, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.PropertyColumn<EventViewModel, string>>(81);
                        __builder4.AddComponentParameter(82, "Property", (System.Linq.Expressions.Expression<Func<EventViewModel, string>>)(x => x.OrgCode));
                        __builder4.AddComponentParameter(83, "Title", "Organization code");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(84, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.TemplateColumn<EventViewModel>>(85);
                        __builder4.AddComponentParameter(86, "SortBy", (Func<EventViewModel, object?>)(x => x.Description));
                        __builder4.AddComponentParameter(87, "Title", "Description");
                        __builder4.AddAttribute(88, "CellTemplate", (RenderFragment<MudBlazor.CellContext<EventViewModel>>)((context) => (__builder5) => {
                            __builder5.OpenComponent<MudLink>(89);
                            // The description cell links to the detail route built by GoToDetails
                            // from the row's EventId.
                            __builder5.AddComponentParameter(90, "Href", GoToDetails(context.Item.EventId));
                            __builder5.AddAttribute(91, "ChildContent", (RenderFragment)((__builder6) => {
                                __builder6.AddContent(92, context.Item.Description);

                            }
                            ));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(93, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.PropertyColumn<EventViewModel, string>>(94);
                        // Sorting uses the raw TimeStamp, so rows sort by time and not by the
                        // formatted text shown in the cell.
                        __builder4.AddComponentParameter(95, "SortBy", (Func<EventViewModel, object?>)(x => x.TimeStamp));
                        // The displayed text calls .Value, so every row reaching the grid needs a
                        // TimeStamp; it is formatted with ToAlsalioLocalDateAndTime.
                        __builder4.AddComponentParameter(96, "Property", (System.Linq.Expressions.Expression<Func<EventViewModel, string>>)(x => x.TimeStamp.Value.ToAlsalioLocalDateAndTime()));
                        __builder4.AddComponentParameter(97, "Title", "TimeStamp");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }

            }
            ));
            __builder2.CloseComponent();

        }
        ));
        __builder.CloseComponent();

    }
}
