/*
 * Shows an organisation's payments as a filterable grid, wrapped in a secure page that checks the
 * caller's access before rendering the content. The first data fetch happens in
 * OnAfterRenderAsync, using the org service handed over by the secure page or awaited from
 * OrgServiceProvider. Filter changes only rebuild _query and raise _queryChanged; the search
 * button then reloads from page 1, and the Load more link appends the next server page.
 * GetGridItems is the single fetch path, and it updates the paging fields that decide whether Load
 * more is shown. Loading, first-load and selection flags drive what the render tree shows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Finance.Payments;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/Org/{OrgCode}/Finance/Payments")]
public class Payments : MenuPageComponentBase
{
    /// <summary>
    /// Set either by the secure page through OnSecuredAsync or by awaiting OrgServiceProvider;
    /// GetGridItems dereferences it without a null check.
    /// </summary>
    private OrgService? _orgService;
    /// <summary>
    /// Bound to the grid; a search replaces it with a new list and Load more replaces it with a new
    /// concatenated list.
    /// </summary>
    private List<PaymentViewModel> _items = [];
    /// <summary>
    /// When non-empty, the toolbar shows "&lt;n&gt; Selected" in place of the payment count and the
    /// Load more link.
    /// </summary>
    private List<PaymentViewModel> _itemsSelected = new();
    private AlsalioFilterGroup? _alsalioFilterGroupRef;
    private bool _loading;
    /// <summary>
    /// Stays true until a ListAsync call succeeds, so a failing first fetch keeps the animation on
    /// screen in place of the grid.
    /// </summary>
    private bool _isFirstLoad = true;
    /// <summary>
    /// Taken from the last response, not from _query, so Load more follows the page the server says
    /// it returned.
    /// </summary>
    private int _totalPage;
    private int _currentPage;
    /// <summary>
    /// Decides whether the toolbar renders the Load more link.
    /// </summary>
    private bool _showLoadMore;
    /// <summary>
    /// Raised when the filters change and cleared by OnLookupItems; while raised, Load more
    /// restarts from page 1 instead of appending.
    /// </summary>
    private bool _queryChanged;
    /// <summary>
    /// Set after the first fetch attempt, even if it returns nothing, so OnAfterRenderAsync does
    /// not fetch again on every later render.
    /// </summary>
    private bool _fetchedData;
    /// <summary>
    /// PageNum is overwritten before each fetch; the filter fields are replaced wholesale by
    /// FilterValuesChanged.
    /// </summary>
    private PaymentQueryDto _query = new() { PageNum = 1, PageSize = Options.MaxPageSize };

    /// <summary>
    /// ToQueryDto reads the values dictionary with the same three strings used as these labels, and
    /// that indexer throws if a key is absent.
    /// </summary>
    private List<AlsalioFilterItem> FilterItems { get; set; } = new()
    {
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.Input,
            Label = "Search",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = _ =>
            {
                Console.WriteLine($"Search: {_}");
                return Task.CompletedTask;
            },
            Width = 3
        },
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.DateRange,
            Label = "Transaction Date",
            ValuesChanged = _ =>
            {
                Console.WriteLine($"Transaction Date: {_}");
                return Task.CompletedTask;
            },
            DataList = new List<string> { "Zero", "Negative" },
            GridStyle = "padding:28px 12px 12px 12px",
            Width = 3
        },
        new AlsalioFilterItem
        {
            FilterType = AlsalioFilterType.NumberRange,
            Label = "Amount",
            GridStyle = "padding:28px 12px 12px 12px",
            ValuesChanged = _ =>
            {
                Console.WriteLine($"Amount: {_}");
                return Task.CompletedTask;
            },
            Width = 3
        }
    };

    /// <summary>
    /// All content sits inside AlsalioSecurePage, which checks ReadWrite on "/org/finance" and passes
    /// the OrgService to OnSecuredAsync.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers are fixed literals so Blazor's diff can match frames between renders;
        // keep them unique and in order when adding elements.
        __builder.OpenComponent<AlsalioSecurePage>(0);
        __builder.AddAttribute(1, "Org", (object?)OrgCode);
        __builder.AddAttribute(2, "Permission", Permission.ReadWrite);
        __builder.AddAttribute(3, "Resource", (object?)"/org/finance");
        // The secure page calls this with its OrgService; the handler only stores it and does not
        // fetch.
        __builder.AddAttribute(4, "OnSecuredAsync", (Func<OrgService, Task>)OnSecuredAsync);
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder1 =>
        {
            __builder1.OpenComponent<AlsalioContainer>(6);
            __builder1.AddAttribute(7, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<AlsalioBreadCrumbAuto>(8);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(9, "\r\n        ");
                __builder2.OpenComponent<AlsalioPageTitle>(10);
                __builder2.AddAttribute(11, nameof(AlsalioPageTitle.Title), "Payments");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\r\n        ");
                __builder2.OpenComponent<MudPaper>(13);
                __builder2.AddAttribute(14, "Style", "padding: 20px; margin-top: 20px;");
                __builder2.AddAttribute(15, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<AlsalioFilterGroup>(16);
                    // The filter group reports all filter values as one dictionary, which replaces
                    // the query but does not start a fetch.
                    __builder3.AddAttribute(17, nameof(AlsalioFilterGroup.FilterValuesChanged), (Func<Dictionary<string, string>, Task>)FilterValuesChanged);
                    __builder3.AddAttribute(18, nameof(AlsalioFilterGroup.FilterItems), FilterItems);
                    __builder3.AddAttribute(19, nameof(AlsalioFilterGroup.ClearGridStyle), "margin-top:32px; margin-left:10px");
                    __builder3.AddAttribute(20, "AlsalioGridFilterGroupActionsTemplate", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<MudPaper>(21);
                        __builder4.AddAttribute(22, "Elevation", 0);
                        __builder4.AddAttribute(23, "Style", "margin:24px 0; padding: 12px 0 0 0 ");
                        __builder4.AddAttribute(24, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenComponent<MudButton>(25);
                            // Runs a fresh search from page 1 with the current query.
                            __builder5.AddAttribute(26, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, OnLookupItems));
                            __builder5.AddAttribute(27, nameof(MudButton.Variant), Variant.Filled);
                            __builder5.AddAttribute(28, nameof(MudButton.Color), Color.Primary);
                            __builder5.AddAttribute(29, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.AddContent(30, "Search payments");
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    // The captured AlsalioFilterGroup instance is kept in _alsalioFilterGroupRef.
                    __builder3.AddComponentReferenceCapture(31, __value =>
                    {
                        _alsalioFilterGroupRef = (AlsalioFilterGroup)__value;
                    }
                    );
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(32, "\r\n            ");
                    // The fixed 4px height keeps the layout from shifting when the progress bar
                    // appears and disappears.
                    __builder3.OpenElement(33, "div");
                    __builder3.AddAttribute(34, "style", "height: 4px");
                    if (_loading)
                    {
                        __builder3.OpenComponent<MudProgressLinear>(35);
                        __builder3.AddAttribute(36, nameof(MudProgressLinear.Color), MudBlazor.Color.Primary);
                        __builder3.AddAttribute(37, nameof(MudProgressLinear.Indeterminate), true);
                        __builder3.CloseComponent();
                    }
                    __builder3.CloseElement();
                    // Before the first successful fetch, an animation player element is shown
                    // instead of the toolbar and grid.
                    if (_isFirstLoad)
                    {
                        __builder3.AddMarkupContent(38, "<div style=\"width: 100%\"><dotlottie-player src=\"https://lottie.host/009910a7-88f6-4a5f-aedb-b98bc8df970b/2DKk4oM87K.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 700px; height: 700px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>");
                    }
                    else
                    {
                        __builder3.OpenComponent<MudPaper>(39);
                        __builder3.AddAttribute(40, "Style", "margin-bottom: 5px;");
                        __builder3.AddAttribute(41, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<MudToolBar>(42);
                            __builder4.AddAttribute(43, nameof(MudToolBar.Dense), true);
                            __builder4.AddAttribute(44, "Style", "padding:0 5px; background-color: var(--mud-palette-background-grey)");
                            __builder4.AddAttribute(45, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                if (_itemsSelected.Count != 0)
                                {
                                    __builder5.OpenElement(46, "div");
                                    __builder5.AddAttribute(47, "style", "padding: 14px; display: flex");
                                    __builder5.OpenComponent<AlsalioText>(48);
                                    __builder5.AddAttribute(49, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                                    __builder5.AddAttribute(50, nameof(AlsalioText.Style), "margin-top: 2px");
                                    __builder5.AddAttribute(51, nameof(AlsalioText.FontWeight), TextFontWeight.Bold);
                                    __builder5.AddAttribute(52, "ChildContent", (RenderFragment)(__builder6 =>
                                    {
                                        __builder6.AddContent(53, _itemsSelected.Count);
                                        __builder6.AddContent(54, " Selected");
                                    }
                                    ));
                                    __builder5.CloseComponent();
                                    __builder5.CloseElement();
                                }
                                else
                                {
                                    __builder5.OpenElement(55, "div");
                                    __builder5.AddAttribute(56, "style", "padding: 14px; display: flex");
                                    __builder5.OpenComponent<MudIcon>(57);
                                    __builder5.AddAttribute(58, "Size", MudBlazor.Size.Small);
                                    __builder5.AddAttribute(59, "Style", "margin:4px 10px 0 0");
                                    __builder5.AddAttribute(60, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 10.5c-.83 0-1.5.67-1.5 1.5s.67 1.5 1.5 1.5 1.5-.67 1.5-1.5-.67-1.5-1.5-1.5zm0-6c-.83 0-1.5.67-1.5 1.5S3.17 7.5 4 7.5 5.5 6.83 5.5 6 4.83 4.5 4 4.5zm0 12c-.83 0-1.5.68-1.5 1.5s.68 1.5 1.5 1.5 1.5-.68 1.5-1.5-.67-1.5-1.5-1.5zM7 19h14v-2H7v2zm0-6h14v-2H7v2zm0-8v2h14V5H7z\"/>");
                                    __builder5.CloseComponent();
                                    __builder5.AddMarkupContent(61, "\r\n                                ");
                                    __builder5.OpenComponent<AlsalioText>(62);
                                    __builder5.AddAttribute(63, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                                    __builder5.AddAttribute(64, nameof(AlsalioText.Style), "margin-top: 2px");
                                    __builder5.AddAttribute(65, nameof(AlsalioText.FontWeight), TextFontWeight.Bold);
                                    __builder5.AddAttribute(66, "ChildContent", (RenderFragment)(__builder6 =>
                                    {
                                        // Counts loaded rows after the Draft filter in
                                        // GetGridItems, not the server's total count.
                                        __builder6.AddContent(67, _items.Count);
                                        __builder6.AddContent(68, " Payments");
                                    }
                                    ));
                                    __builder5.CloseComponent();
                                    if (_showLoadMore)
                                    {
                                        __builder5.OpenComponent<MudLink>(69);
                                        __builder5.AddAttribute(70, nameof(MudLink.Style), "margin: 2px 0 0 10px");
                                        __builder5.AddAttribute(71, nameof(MudLink.Color), MudBlazor.Color.Primary);
                                        __builder5.AddAttribute(72, nameof(MudLink.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, OnLoadMore));
                                        __builder5.AddAttribute(73, "ChildContent", (RenderFragment)(__builder6 =>
                                        {
                                            __builder6.AddContent(74, "Load more");
                                        }
                                        ));
                                        __builder5.CloseComponent();
                                    }
                                    __builder5.CloseElement();
                                }
                                __builder5.OpenComponent<MudSpacer>(75);
                                __builder5.CloseComponent();
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(76, "\r\n                ");
                        // Each fetch assigns a new list to _items, so the grid receives a new
                        // reference on the next render.
                        __builder3.OpenComponent<AlsalioPaymentGrid>(77);
                        __builder3.AddAttribute(78, nameof(AlsalioPaymentGrid.Items), _items);
                        __builder3.AddAttribute(79, nameof(AlsalioPaymentGrid.OrgCode), OrgCode);
                        __builder3.CloseComponent();
                    }
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder1.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Storing the service here lets OnAfterRenderAsync skip awaiting OrgServiceProvider.
    /// </summary>
    private Task OnSecuredAsync(OrgService orgService)
    {
        Console.WriteLine("OnSecuredAsync");
        _orgService = orgService;
        return Task.CompletedTask;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs after every render until one fetch has been attempted; the _fetchedData check also
        // stops the StateHasChanged below from causing a fetch loop.
        if (_items.Count == 0 && !_fetchedData)
        {
            if (_orgService == null)
            {
                // Covers the case where the first render completes before the secure page has
                // supplied the service.
                _orgService = await OrgServiceProvider;
            }
            _loading = true;
            _query.PageNum = 1;
            _items = await GetGridItems();
            _loading = false;
            _fetchedData = true;
            // Changes made in OnAfterRenderAsync do not trigger a render on their own, so one is
            // requested to show the rows and hide the progress bar.
            StateHasChanged();
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    private Task GoToLabels()
    {
        // Uses null-conditional access, so nothing happens if NavManager is null.
        NavManager?.NavigateTo($"/Org/{OrgCode}/Labels/Payments");
        return Task.CompletedTask;
    }

    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        // The whole query is replaced with one reset to page 1; the grid keeps its old rows until
        // the user searches or presses Load more.
        _query = ToQueryDto(values);
        _queryChanged = true;
        // Nothing here is asynchronous; the Task return type matches the delegate type the filter
        // group parameter expects.
        await Task.CompletedTask;
    }

    private PaymentQueryDto ToQueryDto(Dictionary<string, string> filterItems)
    {
        // A new DTO is built each time, so a filter cleared in the UI also drops its value from
        // the query.
        var queryDto = new PaymentQueryDto { PageNum = 1, PageSize = Options.MaxPageSize };
        string search = filterItems["Search"];
        string transactionDate = filterItems["Transaction Date"];
        string amount = filterItems["Amount"];
        if (!string.IsNullOrEmpty(search))
        {
            queryDto.Search = search;
        }
        if (!string.IsNullOrEmpty(transactionDate))
        {
            // The range arrives as "[from;to]" and r[0], r[1] are the two ends; a value with no
            // ';' yields one element, and r[1] then throws IndexOutOfRangeException.
            string[] r = GetFromDateToDate(transactionDate);
            queryDto.FromDate = r[0];
            queryDto.ToDate = r[1];
        }
        if (!string.IsNullOrEmpty(amount))
        {
            // Convert.ToDecimal parses with the current culture and throws FormatException on
            // non-numeric text; this method does not catch it.
            queryDto.Amount = Convert.ToDecimal(amount);
        }
        return queryDto;
    }

    private static string[] GetFromDateToDate(string dateRangeFilterItem)
    {
        // Trim strips only the leading and trailing brackets, then Split breaks on ';'; for
        // example "[a;b]" becomes {"a", "b"}.
        return dateRangeFilterItem.Trim('[', ']').Split(';');
    }

    /// <summary>
    /// Declared async void, so callers cannot await it; exceptions from the API call are already
    /// caught inside GetGridItems.
    /// </summary>
    private async void OnLookupItems()
    {
        _queryChanged = false;
        _loading = true;
        _query.PageNum = 1;
        // Replaces the rows rather than appending, so a new search discards any pages loaded
        // before.
        _items = await GetGridItems();
        _loading = false;
        // Needed because the async continuation is not awaited by the click handler, so no render
        // follows it otherwise.
        StateHasChanged();
    }

    private async void OnLoadMore()
    {
        // After a filter change the rows no longer match the query, so start again from page 1.
        if (_queryChanged)
        {
            // Not awaited, so this method returns before the restarted search finishes;
            // OnLookupItems renders its own result.
            OnLookupItems();
            return;
        }
        _loading = true;
        // Follows the page number from the last response; for example, after page 2 has been
        // returned, this requests page 3.
        _query.PageNum = _currentPage + 1;
        var newItems = await GetGridItems();
        // Concat followed by ToList builds a new list, so earlier pages stay and the grid gets a
        // new reference.
        _items = _items.Concat(newItems).ToList();
        _loading = false;
        StateHasChanged();
    }

    private async Task<List<PaymentViewModel>> GetGridItems()
    {
        List<PaymentViewModel> fetched = new();
        try
        {
            // If _orgService is still null, the resulting NullReferenceException is caught below
            // and an empty list is returned.
            var result = await _orgService!.Api.Payment.ListAsync(_query);
            _totalPage = result.TotalPages;
            _currentPage = result.PageNum;
            // For example, TotalPages 3 and PageNum 1 shows Load more, while TotalPages 3 and
            // PageNum 3 hides it.
            _showLoadMore = (_totalPage != _currentPage) ? true : false;
            if (result.TotalCount != 0)
            {
                // Only Draft payments are kept, and the filtering happens on the client, so a page
                // can yield fewer rows than PageSize, or none.
                fetched = result.Items.Select(r => r.ToPaymentViewModel()).Where(i => i.Status == FinancialStatuses.Draft).ToList();
            }
            // Reached only when the call succeeds, which is what finally swaps the animation for
            // the grid.
            _isFirstLoad = false;
        }
        catch (Exception ex)
        {
            // Errors are only logged; the empty list returned makes a search clear the grid and
            // makes Load more append nothing.
            Console.WriteLine(ex.Message);
        }
        return fetched;
    }
}
