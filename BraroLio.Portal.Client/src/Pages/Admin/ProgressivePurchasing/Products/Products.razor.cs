/*
 * Runs an admin page that lists progressive-purchasing products on the left and shows and edits
 * one product on the right, with the whole layout built by hand through RenderTreeBuilder. On
 * start it fetches one page of product summaries into _products. It then picks the product named
 * by the route id, or the first product, and loads that product's detail into _current, which the
 * header, status chips and ProductDetailsForm all render from. Choosing another entry moves the
 * URL to that product's id and loads its detail; the detail is cached on the list entry. Add mode
 * clears the selection, and the form's save and suspend callbacks call the API and then
 * ReloadAndSelect, which refetches the list and rebuilds _current from the response.
 * _previousSelectedValue lets cancel return to the last real selection, and the paging fields
 * decide whether the list offers to load more.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Products;

/// <summary>
/// The page answers both the bare list route and a route carrying a product id. The id route opens
/// with that product selected, and only AlsalioAdmin users can reach either.
/// </summary>
[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
[Route("/Orgs/Products")]
[Route("/Orgs/Products/{ProductId:int}")]
public class Products : AlsalioControlComponentBase
{
    /// <summary>
    /// Used to push "/Orgs/Products/{id}" whenever a product becomes selected, so the address bar
    /// follows the selection.
    /// </summary>
    [Inject] protected NavigationManager NavManager { get; set;}
    [Inject] private AlsalioPortalService PortalService { get; set; }
    /// <summary>
    /// Bound from the id route and null on the bare list route. It is read only in
    /// OnInitializedAsync, to choose the first selection.
    /// </summary>
    [Parameter]
    public int? ProductId { get; set; }
    /// <summary>
    /// Two-way bound to the list panel's search box through SearchTextChanged. Every change
    /// re-renders, and FilteredProducts applies the new text.
    /// </summary>
    private string _searchText = string.Empty;
    /// <summary>
    /// Starts true so the first render shows both panels as loading before OnInitializedAsync has
    /// fetched anything.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// The list entry currently highlighted. It is null in add mode and when a route id matched no
    /// loaded product.
    /// </summary>
    private PpProductModel _selectedValue;
    /// <summary>
    /// The selection in place before the latest change. DoCancel restores it and reloads its
    /// detail.
    /// </summary>
    private PpProductModel _previousSelectedValue;
    private List<PpProductModel> _products = new List<PpProductModel>();
    /// <summary>
    /// Rebuilt on every read, so each render filters the current _products again. A blank or
    /// whitespace search returns every product. Otherwise an entry stays when its Title (the
    /// product code) or its SubTitle (name plus formatted date range) contains the text, ignoring
    /// case. For example, searching "2025" keeps any product whose date range includes that year
    /// string.
    /// </summary>
    private ICollection<PpProductModel> FilteredProducts =>
        _products
            .Where(pp => string.IsNullOrWhiteSpace(_searchText) ||
                         pp.Title.Contains(_searchText, StringComparison.OrdinalIgnoreCase) ||
                         pp.SubTitle.Contains(_searchText, StringComparison.OrdinalIgnoreCase))
            .ToList();

    /// <summary>
    /// Drives the list's EnableLoadMore. It is true while the last page number reported by the API
    /// differs from its total page count.
    /// </summary>
    private bool _showLoadMore;
    /// <summary>
    /// Passed to ProductDetailsForm as AddMode. OnAddNewProduct sets it, and selecting an entry or
    /// creating a product clears it.
    /// </summary>
    private bool _addMode;
    /// <summary>
    /// The model shown in the header, the status chips and the detail form. It stays null until the
    /// first detail load or the first click on the add button.
    /// </summary>
    private SelectedPpProductModel _current;
    /// <summary>
    /// The paging counters hold the latest values the API reported. OnLoadMoreProducts asks for
    /// page _currentPage + 1.
    /// </summary>
    private int _totalPage;
    private int _currentPage;
    /// <summary>
    /// Set when a detail fetch throws, which makes RenderDetail show an error message instead of
    /// the form. It is cleared at the start of each GetProductDetail.
    /// </summary>
    private Exception _detailLoadingException;
    /// <summary>
    /// Handed to the form as its market choices. It is assigned only in OnAddNewProduct.
    /// </summary>
    private List<MarketDataItemDto> _marketList;

    /// <summary>
    /// Each sequence number passed to the builder is fixed for its call site and distinct from the
    /// others, so Blazor's diff can match frames between renders. Gaps in the numbering are
    /// allowed. The grid gives the list 6 of 12 columns on small screens and 4 on large ones, and
    /// the detail takes the remainder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioContainer>(0);
        builder.AddComponentParameter(1, "Class", "pt-0");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<AlsalioBreadCrumbAuto>(3);
            containerBuilder.CloseComponent();
            containerBuilder.OpenComponent<AlsalioPageTitle>(5);
            containerBuilder.AddComponentParameter(6, "Title", "Products");
            containerBuilder.AddComponentParameter(7, "SubTitle", "");
            containerBuilder.CloseComponent();
            containerBuilder.OpenComponent<MudPaper>(9);
            containerBuilder.AddComponentParameter(10, "Class", "mt-6 px-6");
            containerBuilder.AddComponentParameter(11, "Width", "100%");
            containerBuilder.AddComponentParameter(12, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudGrid>(13);
                paperBuilder.AddComponentParameter(14, "Spacing", 3);
                paperBuilder.AddComponentParameter(15, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(16);
                    gridBuilder.AddComponentParameter(17, "sm", 6);
                    gridBuilder.AddComponentParameter(18, "lg", 4);
                    gridBuilder.AddComponentParameter(19, "xl", 4);
                    gridBuilder.AddComponentParameter(20, "Style", "flex: 1;");
                    gridBuilder.AddComponentParameter(21, "ChildContent", (RenderFragment)RenderListPanel);
                    gridBuilder.CloseComponent();
                    gridBuilder.OpenComponent<MudItem>(51);
                    gridBuilder.AddComponentParameter(52, "sm", 6);
                    gridBuilder.AddComponentParameter(53, "lg", 8);
                    gridBuilder.AddComponentParameter(54, "xl", 8);
                    gridBuilder.AddComponentParameter(55, "Style", "flex: 1;");
                    gridBuilder.AddComponentParameter(56, "ChildContent", (RenderFragment)RenderDetailPanel);
                    gridBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            containerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wires the left panel: the search box, the add button (OnAddNewProduct), the filtered list,
    /// selection changes and the load-more link.
    /// </summary>
    private void RenderListPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioLeftPanelListView>(22);
        builder.AddComponentParameter(23, "Loading", _loading);
        builder.AddComponentParameter(24, "ShowButton", true);
        builder.AddComponentParameter(25, "OnButtonClick", EventCallback.Factory.Create(this, OnAddNewProduct));
        builder.AddComponentParameter(26, "SearchText", _searchText);
        // An EventCallback created on this component re-renders it after the assignment, which is
        // what makes the new search text filter the list.
        builder.AddComponentParameter(27, "SearchTextChanged", EventCallback.Factory.Create<string>(this, value => _searchText = value));
        builder.AddComponentParameter(28, "ListTemplate", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenComponent<AlsalioSimpleList<PpProductModel>>(29);
            listBuilder.AddComponentParameter(30, "SelectedValue", _selectedValue);
            // OnSelectedChanged takes an object. Wrapping it in a Func of PpProductModel lets the
            // callback be typed to the list's item type.
            listBuilder.AddComponentParameter(31, "SelectedValueChanged", EventCallback.Factory.Create<PpProductModel>(this, new Func<PpProductModel, Task>(OnSelectedChanged)));
            // The item text is the product name, while the visible Title line shows the product
            // code.
            listBuilder.AddComponentParameter(32, "ItemText", (Func<PpProductModel, string>)(item => item.Source.ProductName));
            listBuilder.AddComponentParameter(33, "ItemList", FilteredProducts);
            listBuilder.AddComponentParameter(34, "Title", (Func<PpProductModel, string>)(item => item.Title));
            listBuilder.AddComponentParameter(35, "SubText", (Func<PpProductModel, string>)(item => item.SubTitle));
            listBuilder.AddComponentParameter(36, "ItemId", (Func<PpProductModel, string>)(item => item.Id.ToString()));
            listBuilder.AddComponentParameter(37, "LoadMoreLabel", "Can't find Product?");
            // Shown only while more pages remain, according to the paging counters.
            listBuilder.AddComponentParameter(38, "EnableLoadMore", _showLoadMore);
            listBuilder.AddComponentParameter(39, "OnLoadMore", EventCallback.Factory.Create(this, OnLoadMoreProducts));
            listBuilder.AddComponentParameter(40, "AvatarTemplate", (RenderFragment<PpProductModel>)(item => avatarBuilder =>
            {
                avatarBuilder.OpenComponent<MudAvatar>(41);
                avatarBuilder.AddComponentParameter(42, "Color", Color.Primary);
                avatarBuilder.AddComponentParameter(43, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    // An entry without an icon URL shows its two-letter AvatarString inside the
                    // avatar. Otherwise the icon is drawn as a 50 by 50 image, scaled down to fit.
                    if (string.IsNullOrWhiteSpace(item.Icon))
                    {
                        iconBuilder.AddContent(44, item.AvatarString);
                        return;
                    }
                    iconBuilder.OpenComponent<MudImage>(45);
                    iconBuilder.AddComponentParameter(46, "Src", item.Icon);
                    iconBuilder.AddComponentParameter(47, "ObjectFit", ObjectFit.ScaleDown);
                    iconBuilder.AddComponentParameter(48, "Height", 50);
                    iconBuilder.AddComponentParameter(49, "Width", 50);
                    iconBuilder.CloseComponent();
                }));
                avatarBuilder.CloseComponent();
            }));
            listBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Hosts the header and the detail area in a single-view panel that shares the same _loading
    /// flag as the list.
    /// </summary>
    private void RenderDetailPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioRightPanelDetailView>(57);
        builder.AddComponentParameter(58, "EnableHeader", true);
        builder.AddComponentParameter(59, "Loading", _loading);
        builder.AddComponentParameter(60, "Type", AlsalioRightPanelDetailView.DetailViewType.SingleView);
        builder.AddComponentParameter(61, "HeaderTemplate", (RenderFragment)RenderHeader);
        builder.AddComponentParameter(110, "DetailTemplate", (RenderFragment)RenderDetail);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing until _current exists, so the header stays empty until a product is loaded
    /// or add mode has started.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        if (_current == null)
        {
            return;
        }
        builder.OpenComponent<MudStack>(62);
        builder.AddComponentParameter(63, "Row", true);
        builder.AddComponentParameter(64, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(65, "Justify", Justify.FlexStart);
        builder.AddComponentParameter(66, "Class", "ma-3");
        builder.AddComponentParameter(67, "Style", "justify-content:space-between");
        builder.AddComponentParameter(68, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<MudAvatar>(69);
            stackBuilder.AddComponentParameter(70, "Size", Size.Medium);
            stackBuilder.AddComponentParameter(71, "Color", Color.Primary);
            // IconClass is the selected entry's initials, or "+" when the model has no selected
            // entry (add mode).
            stackBuilder.AddComponentParameter(72, "Class", _current.IconClass);
            stackBuilder.AddComponentParameter(73, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                // With no icon URL, the IconClass text itself becomes the avatar content. For
                // example, a new product shows "+".
                if (string.IsNullOrWhiteSpace(_current.Icon))
                {
                    iconBuilder.AddContent(74, _current.IconClass);
                    return;
                }
                iconBuilder.OpenComponent<MudImage>(75);
                iconBuilder.AddComponentParameter(76, "Src", _current.Icon);
                iconBuilder.AddComponentParameter(77, "ObjectFit", ObjectFit.ScaleDown);
                iconBuilder.AddComponentParameter(78, "Height", 50);
                iconBuilder.AddComponentParameter(79, "Width", 50);
                iconBuilder.CloseComponent();
            }));
            stackBuilder.CloseComponent();
            stackBuilder.OpenComponent<MudStack>(81);
            stackBuilder.AddComponentParameter(82, "Row", true);
            stackBuilder.AddComponentParameter(83, "Justify", Justify.Center);
            stackBuilder.AddComponentParameter(84, "Spacing", 3);
            stackBuilder.AddComponentParameter(85, "Style", "align-items:center;");
            stackBuilder.AddComponentParameter(86, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<MudStack>(87);
                rowBuilder.AddComponentParameter(88, "Row", false);
                rowBuilder.AddComponentParameter(89, "AlignItems", AlignItems.Start);
                rowBuilder.AddComponentParameter(90, "Justify", Justify.Center);
                rowBuilder.AddComponentParameter(91, "Spacing", 0);
                rowBuilder.AddComponentParameter(92, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.OpenComponent<AlsalioPageTitle>(93);
                    titleBuilder.AddComponentParameter(94, "ChangePageTitle", false);
                    titleBuilder.AddComponentParameter(95, "Title", _current.Title);
                    titleBuilder.AddComponentParameter(96, "SubTitle", _current.SubTitle);
                    titleBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        // The status chips sit in a separate right-aligned item after the title stack.
        builder.OpenComponent<MudItem>(98);
        builder.AddComponentParameter(99, "Class", "pa-0");
        builder.AddComponentParameter(100, "Style", "display:flex; justify-content: end; align-items: center; background-color:transparent;");
        builder.AddComponentParameter(101, "ChildContent", (RenderFragment)RenderStatusChips);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows no chip when there is no model or no status. Active maps to a success color, Pending
    /// to a warning color, and any other status to the default color. A Pending product with
    /// IsActive false therefore shows two chips: "Pending" in warning color and "Suspended" in
    /// error color.
    /// </summary>
    private void RenderStatusChips(RenderTreeBuilder builder)
    {
        if (_current?.Status == null)
        {
            return;
        }
        var color = Color.Default;
        switch (_current.Status)
        {
            case PPStatusEnum.Active:
                color = Color.Success;
                break;
            case PPStatusEnum.Pending:
                color = Color.Warning;
                break;
        }
        builder.OpenComponent<AlsalioTitleChip>(102);
        builder.AddComponentParameter(103, "Value", true);
        builder.AddComponentParameter(104, "Text", _current.Status.ToString());
        builder.AddComponentParameter(105, "Color", color);
        builder.CloseComponent();
        // The Suspended chip depends only on IsActive and is independent of the status value.
        if (_current != null && !_current.IsActive)
        {
            builder.OpenComponent<AlsalioTitleChip>(106);
            builder.AddComponentParameter(107, "Value", true);
            builder.AddComponentParameter(108, "Text", "Suspended");
            builder.AddComponentParameter(109, "Color", Color.Error);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// A failed detail fetch replaces the whole form with a large error message until the next
    /// successful GetProductDetail clears the exception.
    /// </summary>
    private void RenderDetail(RenderTreeBuilder builder)
    {
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "mt-3");
        if (_detailLoadingException == null)
        {
            builder.OpenComponent<ProductDetailsForm>(113);
            builder.AddComponentParameter(114, "AddMode", _addMode);
            builder.AddComponentParameter(115, "SelectedProduct", _current);
            // Passed as a plain Func rather than an EventCallback, so the form can await the
            // rebuilt model that the save returns.
            builder.AddComponentParameter(116, "OnSaveProduct", new Func<PpProductUpdateDto, bool, Task<SelectedPpProductModel>>(OnSaveProduct));
            builder.AddComponentParameter(117, "OnCancel", EventCallback.Factory.Create(this, DoCancel));
            builder.AddComponentParameter(118, "OnSuspendProduct", new Func<bool, Task<SelectedPpProductModel>>(OnSuspendProduct));
            // The form is disabled while the page is loading.
            builder.AddComponentParameter(119, "Disabled", _loading);
            builder.AddComponentParameter(120, "MarketList", _marketList);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<AlsalioErrorMessage>(121);
            builder.AddComponentParameter(122, "Message", "Error loading product details");
            builder.AddComponentParameter(123, "Size", AlsalioErrorMessage.ErrorSize.Large);
            builder.AddComponentParameter(124, "Visible", true);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the display model straight from a product data response. The quarter comes from the
    /// month by ((month - 1) / 3) + 1 with integer division. For example, July gives (6 / 3) + 1 =
    /// 3, December gives (11 / 3) + 1 = 4, and January gives 1. Region is split on commas with
    /// entries trimmed, so "North, South" becomes "North" and "South".
    /// </summary>
    public static SelectedPpProductModel ConvertToSelectedPpProductModel(PpProductDataDto product, PpProductModel model)
    {
        return new SelectedPpProductModel(model)
        {
            ProductId = product.ProductId, Name = product.ProductName, Code = product.ProductCode,
            Region = product.Region.Split(",", StringSplitOptions.TrimEntries), Unit = product.Unit,
            AvailableFrom = product.AvailableFrom, AvailableTo = product.AvailableTo,
            SelectedStartYear = product.AvailableFrom.Year, SelectedEndYear = product.AvailableTo.Year,
            SelectedStartMonth = product.AvailableFrom.Month, SelectedEndMonth = product.AvailableTo.Month,
            SelectedStartQuarter = ((product.AvailableFrom.Month - 1) / 3) + 1, SelectedEndQuarter = ((product.AvailableTo.Month - 1) / 3) + 1,
            DaysToTradingStart = product.TradingStartDate, DaysToTradingEnd = product.TradingEndDays,
            Status = product.ProductStatus, Icon = product.IconUrl, Market = product.Market, Period = product.ProductDatePeriod,
            IsActive = product.Active, ProductPeriods = product.ProductPeriods, Scheme = product.Scheme,
        };
    }

    /// <summary>
    /// Fetches the list once, chooses the initial selection, loads its detail and then leaves the
    /// loading state. The route id, when present, takes priority over the first entry.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Fetches only when no products are held yet, so a later initialization does not refetch
        // or change the selection.
        if (!_products.Any())
        {
            _loading = true;
            // Get the product list
            await GetProductList();
            // select the 1st product in the product list
            if (_products.Any())
            {
                // With a route id, that product is looked up in the first page without changing
                // the URL.
                if (ProductId.HasValue)
                {
                    _selectedValue = _products.FirstOrDefault(p => p.Id == ProductId);
                    // Check if the _selectedValue is not on the list. extra load.
                    if (_selectedValue == null)
                    {
                        // Loads only one extra page. If the id is still missing after that,
                        // _selectedValue stays null and no detail is loaded.
                        await OnLoadMoreProducts();
                        // OnLoadMoreProducts sets _loading to false when it finishes. Setting it
                        // back to true keeps both panels in the loading state until the detail
                        // fetch below completes.
                        _loading = true;
                        _selectedValue = _products.FirstOrDefault(p => p.Id == ProductId);
                        _previousSelectedValue = _selectedValue;
                        StateHasChanged();
                    }
                }
                else
                {
                    _selectedValue = _products.FirstOrDefault();
                    _previousSelectedValue = _selectedValue;
                    if (_selectedValue != null)
                    {
                        // Without a route id, the first product is selected and the address moves
                        // to its id route.
                        NavManager.NavigateTo($"/Orgs/Products/{_selectedValue.Id}");
                    }
                }
                // after init and fetch product list, fetch the 1st product detail
                if (_selectedValue != null && _selectedValue.Id != 0)
                {
                    await GetProductDetail(_selectedValue);
                }              
            }
            _loading = false;    
        }
        StateHasChanged();
    }


    /// <summary>
    /// Replaces the entire list with the first page of results, wraps each summary in a fresh
    /// PpProductModel with no cached detail, and resets the paging counters from the response.
    /// </summary>
    private async Task GetProductList()
    {
        var productQuery = new PpProductQueryDto
        {
            PageSize = Options.MaxPageSize  // Set this to a value that is large enough to fetch all the data
        };
        var queryResult = await PortalService.Api.Core.PpProduct.ListAsync(productQuery);
        _totalPage = queryResult.TotalPages;
        _currentPage = queryResult.PageNum;
        // For example, TotalPages 3 with PageNum 1 turns load-more on, and TotalPages 3 with
        // PageNum 3 turns it off.
        _showLoadMore = _totalPage != _currentPage;
        if(queryResult.Items.Any())
        {
            _products.Clear();
            foreach (PpProductItemDto item in queryResult.Items)
            {
                _products.Add(new PpProductModel { Source= item });
            }
        }
        else
        {
            _products.Clear();  // Ensure the list is clear if no items are returned
        }
        StateHasChanged();
    }
    
    /// <summary>
    /// Builds _current from the entry's detail. The detail is fetched from the API only when none
    /// is cached on the entry or when fetchData is true. An id of 0 returns early and leaves
    /// _current unchanged.
    /// </summary>
    private async Task GetProductDetail(PpProductModel model,bool fetchData=false)
    {
        _detailLoadingException = null;
        if (model.Source.ProductId == 0)
        {
            // no product, new add mode.
            return;
        }
        try
        {
            // The detail is cached on the list entry, so reselecting the same entry or cancelling
            // back to it costs no API call. Because GetProductList creates new entries, a reloaded
            // list starts with nothing cached.
            if (model.Detail == null || fetchData)
            {
                model.Detail = await PortalService.Api.Core.PpProduct[model.Source.ProductId].DataAsync();
            }
            _current = new SelectedPpProductModel(model)
            {
                ProductId = model.Detail.ProductId,
                Scheme = model.Detail.Scheme,
                Code = model.Detail.ProductCode,
                Name = model.Detail.ProductName,
                Market = model.Detail.Market ?? new MarketDataDto(),
                Region = model.Detail.Region.Split(",", StringSplitOptions.TrimEntries),
                Period = model.Detail.ProductDatePeriod,
                Unit = model.Detail.Unit,
                SelectedStartYear = model.Detail.AvailableFrom.Year,
                SelectedEndYear = model.Detail.AvailableTo.Year,
                SelectedStartMonth = model.Detail.AvailableFrom.Month,
                SelectedEndMonth = model.Detail.AvailableTo.Month,
                SelectedStartQuarter = ((model.Detail.AvailableFrom.Month - 1) / 3) + 1,
                SelectedEndQuarter = ((model.Detail.AvailableTo.Month - 1) / 3) + 1,
                AvailableFrom = model.Detail.AvailableFrom,
                AvailableTo = model.Detail.AvailableTo,
                DaysToTradingStart = model.Detail.TradingStartDate,
                DaysToTradingEnd = model.Detail.TradingEndDays,
                IsActive = model.Detail.Active,
                Status = model.Detail.ProductStatus,
                Icon = model.Detail.IconUrl,
                ProductPeriods = model.Detail.ProductPeriods
            };
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // The exception is kept for RenderDetail to show rather than thrown. _current keeps
            // whatever it held before.
            _detailLoadingException = ex;
        }

    }
    
    /// <summary>
    /// Reads the market list through the portal's memory-cache API and returns only its items.
    /// </summary>
    private async Task<List<MarketDataItemDto>> GetAvailableMarkets()
    {
        var markets = await PortalService.MemoryCacheApi.GetMarkets();
        return markets.Items;
    }
    
    /// <summary>
    /// The form's bool argument chooses between create and update. Both paths end in
    /// ReloadAndSelect, so the list and _current reflect the server's response.
    /// </summary>
    private async Task<SelectedPpProductModel> OnSaveProduct(PpProductUpdateDto productToUpdate, bool isNewProduct)
    {
        if (isNewProduct)
        {
            var response = await PortalService.Api.Core.PpProduct.CreateAsync(productToUpdate);
            _addMode = false;
            // A null fallback means the new product is selected only if its id appears in the
            // reloaded list. If it does not, the model is built with no selected entry, so its
            // IsAddMode is true and its Title reads "New Product".
            return await ReloadAndSelect(response, null);
        }
        if (_current != null)
        {
            // The update is addressed by _current.ProductId, because the update DTO itself carries
            // no product id.
            var response = await PortalService.Api.Core.PpProduct[_current.ProductId].UpdateAsync(productToUpdate);
            return await ReloadAndSelect(response, _selectedValue);
        }
        // Returns null when the save is not a creation and no product is loaded.
        return null;
    }
    
    /// <summary>
    /// Returns _current, which ReloadAndSelect has replaced by then. Nothing is called when no
    /// product is loaded.
    /// </summary>
    private async Task<SelectedPpProductModel> OnSuspendProduct(bool isSuspend)
    {
        if (_current != null)
        {
            var response = await PortalService.Api.Core.PpProduct[_current.ProductId].SuspendProductAsync(isSuspend);
            await ReloadAndSelect(response, _selectedValue);
        }
        return _current;
    }

    /// <summary>
    /// The reload refreshes the names and dates shown in the list; the model is then built from the
    /// response around the reloaded entry, so the selection moves to it (or stays on fallback when
    /// the entry is not in the list).
    /// </summary>
    private async Task<SelectedPpProductModel> ReloadAndSelect(PpProductDataDto response, PpProductModel? fallback)
    {
        await GetProductList();
        // The response's product id picks the matching entry from the freshly reloaded list. The
        // fallback is used only when no entry matches.
        _selectedValue = _products.FirstOrDefault(p => p.Id == response.ProductId) ?? fallback;
        // Built from the save or suspend response, not from a new detail fetch. The newly loaded
        // list entry still has no cached detail.
        _current = ConvertToSelectedPpProductModel(response, _selectedValue);
        _previousSelectedValue = _selectedValue;
        StateHasChanged();
        return _current;
    }
    
    /// <summary>
    /// Handles list selection: it leaves add mode, remembers the old selection for cancel, moves
    /// the URL to the chosen product and loads that product's detail.
    /// </summary>
    private async Task OnSelectedChanged(object value)
    {
        // Null values and values of any other type are ignored, leaving the selection and mode
        // unchanged.
        if (value is not PpProductModel productModel)
        {
            return;
        }
        
        // Switching to normal mode when item selected
        _addMode = false;

        _previousSelectedValue = _selectedValue;
        _selectedValue = productModel;

        // An entry with id 0 becomes selected but triggers no navigation and no detail load.
        if (_selectedValue != null && _selectedValue.Id != 0)
        {
            NavManager.NavigateTo($"/Orgs/Products/{_selectedValue.Id}");
            await GetProductDetail(_selectedValue);
        }
    }
    
    /// <summary>
    /// Ignored while the page is loading. Otherwise it enters add mode with an empty model and
    /// fetches the market choices for the form.
    /// </summary>
    private async Task OnAddNewProduct()
    {
        if (_loading)
        {
            return;
        }
    
        _addMode = true;
        _selectedValue = null;
        // Built with no selected entry, so the model reports IsAddMode, the title "New Product",
        // the icon "+" and the constructor's defaults.
        _current = new SelectedPpProductModel(_selectedValue);
        _marketList = await GetAvailableMarkets();
        StateHasChanged();
        
    }
    
    /// <summary>
    /// Restores the selection from before the last change and reloads its detail, from the cache
    /// when one is present. If that earlier selection was null, nothing is reloaded.
    /// </summary>
    private async Task DoCancel()
    {
        _selectedValue = _previousSelectedValue;
        if (_selectedValue != null)
        {
            await GetProductDetail(_selectedValue);
        }
    }
    
    /// <summary>
    /// Appends the page after _currentPage to the list. An empty page only clears the loading state
    /// and leaves the list as it was.
    /// </summary>
    private async Task OnLoadMoreProducts()
    {
        _loading = true;
        var productQuery = new PpProductQueryDto
        {
            PageNum = _currentPage + 1,
            PageSize = Options.MaxPageSize
        };
        
        var moreProducts = await GetProductListFromApi(productQuery);
        if (moreProducts.Count == 0)
        {
            _loading=false;
            StateHasChanged();
            return;
        }
        var list = new List<PpProductModel>();
        foreach (PpProductItemDto item in moreProducts)
        {
            list.Add(new PpProductModel { Source = item});
        }
        // A new list is assigned rather than the old one being appended to. FilteredProducts picks
        // it up on the next render.
        _products = _products.Concat(list).ToList();
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Moves the paging counters forward only when the response reports the page that was asked
    /// for. Any other page number turns load-more off. The items are returned in both cases.
    /// </summary>
    private async Task<List<PpProductItemDto>> GetProductListFromApi(PpProductQueryDto productQuery)
    {
        var queryResult = await PortalService.Api.Core.PpProduct.ListAsync(productQuery);
        if (queryResult.PageNum == productQuery.PageNum)
        {
            _totalPage = queryResult.TotalPages;
            _currentPage = queryResult.PageNum;
            _showLoadMore = _totalPage != _currentPage;
            return queryResult.Items;
        }
        _showLoadMore = false;
        return queryResult.Items;
    }

    /// <summary>
    /// One list entry: the summary Source from the list call, plus a Detail that GetProductDetail
    /// fills on demand and caches.
    /// </summary>
    public class PpProductModel
    {
        public PpProductItemDto Source { get; set; } = new PpProductItemDto();
        public PpProductDataDto Detail { get; set; }
        
        private List<MarketDataItemDto> MarketList { get; set; }
        
        /// <summary>
        /// Source defaults to an empty DTO, so these derived properties have an object to read even
        /// before Source is assigned.
        /// </summary>
        public int Id => Source.ProductId;
        public string Title => Source.ProductCode;
        /// <summary>
        /// Gives the name followed by the availability range in brackets, with both dates formatted
        /// as yyyy-MM-dd.
        /// </summary>
        public string SubTitle => $"{Source.ProductName} [{Source.AvailableFrom:yyyy-MM-dd} - {Source.AvailableTo:yyyy-MM-dd}]";
        public string Icon { get; set; }
        /// <summary>
        /// Gives the first two letters of the product name in upper case using the invariant
        /// culture. For example, "gas" becomes "GA" and a one-letter name "x" becomes "X". A null
        /// or empty name gives an empty string.
        /// </summary>
        public string AvatarString
        {
            get
            {
                if (string.IsNullOrEmpty(Source.ProductName) || Source.ProductName.Length < 2)
                {
                    return Source.ProductName?.ToUpper(CultureInfo.InvariantCulture) ?? string.Empty;
                }

                return Source.ProductName.Substring(0, 2).ToUpper(CultureInfo.InvariantCulture);
            }
        }
    }
    
    /// <summary>
    /// The model shared by the header, the chips and ProductDetailsForm. It carries the editable
    /// fields and the list entry it was built from.
    /// </summary>
    public class SelectedPpProductModel
    {
        public List<PpProductPeriodDataDto> ProductPeriods;
        /// <summary>
        /// An omitted or null entry puts the model in add mode. The defaults give empty text, no
        /// regions or periods, the unit "$/MWh" and an active product.
        /// </summary>
        public SelectedPpProductModel(PpProductModel model = null)
        {
            Name = string.Empty;
            Code = string.Empty;
            Region = new List<string>();
            Scheme = string.Empty;
            Unit = "$/MWh";
            SelectedItem = model;
            ProductPeriods = new List<PpProductPeriodDataDto>();
            IsActive = true;
        }

        public int ProductId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public IEnumerable<string> Region { get; set; }
        public string Scheme { get; set; }
        public string Unit { get; set; }
        public int? SelectedStartYear { get; set; }
        public int? SelectedEndYear { get; set; }
        public int? SelectedStartMonth { get; set; }
        public int? SelectedEndMonth { get; set; }
        public int? SelectedStartQuarter { get; set; }
        public int? SelectedEndQuarter { get; set; }
        public DateOnly AvailableFrom { get; set; }
        public DateOnly AvailableTo { get; set; }
        public int? DaysToTradingStart { get; set; }
        public int? DaysToTradingEnd { get; set; }
        public PPStatusEnum? Status { get; set; }
        public string Icon { get; set; }
        public ProductPeriodEnum? Period { get; set; }
        public MarketDataDto Market { get; set; }
        public PpProductModel SelectedItem { get; set; }
        /// <summary>
        /// Add mode is defined only by the missing SelectedItem, so Title, SubTitle and IconClass
        /// switch to their add-mode values together.
        /// </summary>
        public bool IsAddMode => SelectedItem == null;
        public string Title => !IsAddMode ? SelectedItem.Title ?? "" : "New Product";
        public string SubTitle => !IsAddMode ? SelectedItem.SubTitle ?? "" : string.Empty;
        public string IconClass => !IsAddMode ? SelectedItem.AvatarString : "+";
        public bool IsActive { get; set; }
        public bool IsSuspendedProduct { get; set; }
        
        /// <summary>
        /// Converts the form's model into the body for create, update and suspend calls. Missing
        /// values fall back as follows: MarketId becomes 0, both trading-day values become 0,
        /// Status becomes Unknown and the icon URL becomes an empty string.
        /// </summary>
        public static explicit operator PpProductUpdateDto(SelectedPpProductModel source)
        {
            return new PpProductUpdateDto
            {
                Region = string.Join(", ", source.Region),
                Unit = source.Unit,
                Scheme = source.Scheme,
                MarketId = source.Market?.MarketId ?? 0,
                DatePeriod = source.Period.GetDescription(),
                AvailableFrom = source.AvailableFrom,
                AvailableTo = source.AvailableTo,
                TradingStartDate = source.DaysToTradingStart ?? 0,
                TradingEndDays = source.DaysToTradingEnd ?? 0,
                ProductStatusEnum = source.Status ?? PPStatusEnum.Unknown,
                IconUrl = source.Icon ?? string.Empty,
                Active = source.IsActive,
                SelectedEndQuarter = source.SelectedEndQuarter,
                SelectedStartQuarter = source.SelectedStartQuarter,
                SelectedEndMonth = source.SelectedEndMonth,
                SelectedStartMonth = source.SelectedStartMonth,
                SelectedEndYear = source.SelectedEndYear,
                SelectedStartYear = source.SelectedStartYear,
                IsSuspendedProduct = source.IsSuspendedProduct,
            };
        }
    }
}
