/*
 * Renders a code-built Blazor page that lists purchase agreements for the organisation named in
 * the route. The page is wrapped in a secure-page component, which hands an OrgService to
 * OnSecuredAsync. That callback loads products, the first page of contracts and purchase groups,
 * then builds four select filters from them. A filter change only rebuilds the stored query and
 * raises a flag. The Search button reloads from page one, and the Load more link appends the next
 * page. GetContractItems stores the paging fields that decide whether that link appears, and
 * _loading and _isFirstLoad steer what each render shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Contract;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using AlsalioDataGrid = BraroLio.Portal.Controls.AlsalioDataGrid<BraroLio.Portal.Client.ViewModel.Contract.ContractViewModel>;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts;

/// <summary>
/// Besides this attribute, the secure page built in BuildRenderTree is given a resource path and
/// Read permission for its own check.
/// </summary>
[Authorize]
[Layout(typeof(Shared.MainLayout))]
[Route("/org/{OrgCode}/Agreements")]
public class Contracts : ComponentBase
{
    /// <summary>
    /// Shared by all four filter items so their grid cells line up.
    /// </summary>
    private const string FilterGridStyle = "padding:12px 12px 0 12px";

    private OrgService? _orgService;
    /// <summary>
    /// While true, BuildPaperContent renders only the filters and a placeholder animation. It is
    /// cleared by OnSecuredAsync and by every completed GetContractItems call.
    /// </summary>
    private bool _isFirstLoad = true;
    /// <summary>
    /// Starts as a plain instance so OnInitialized can call OnResetClick before any render. The
    /// reference capture in BuildPaperContent then replaces it with the rendered grid.
    /// </summary>
    private AlsalioDataGrid _alsalioDataGrid = new();
    private AlsalioFilterGroup _alsalioFilterGroupRef;
    public List<AlsalioFilterItem> _filterItems = [];
    /// <summary>
    /// These four keys serve as the filter labels and as the lookup keys in ToContractsQueryDto, so
    /// each label and its key must stay the same string.
    /// </summary>
    private readonly string _periodFilterKey = "Period";
    private readonly string _productFilterKey = "Product";
    private readonly string _statusFilterKey = "Status";
    private readonly string _ppGroupFilterKey = "Pp Group";
    private List<ContractViewModel> _selectedContract = [];
    /// <summary>
    /// FilterValuesChanged replaces this whole object, while the lookup and load-more paths change
    /// only PageNum.
    /// </summary>
    private PurchaseContractQueryDto _contractQuery = new() { PageNum = 1, PageSize = Options.MaxPageSize };
    private int _totalPage;
    private int _currentPage;
    /// <summary>
    /// True when the last response reports more pages than the one just returned. BuildToolbar
    /// shows the Load more link only then.
    /// </summary>
    private bool _showLoadMore = false;
    /// <summary>
    /// Set by a filter change and cleared by a lookup, so the next Load more click restarts from
    /// page one.
    /// </summary>
    private bool _queryChanged;
    [Parameter] public required string OrgCode { get; set; } = string.Empty;
    [Inject] private AlsalioPortalService PortalService { get; set; }
    private bool _loading = false;
    /// <summary>
    /// The text of each entry must match a case in the period switch of ToContractsQueryDto, or the
    /// period is not applied.
    /// </summary>
    private static readonly List<string> AvailableDatePeriod =
    [
        "Financial Year",
        "Calendar Year",
        "Quarterly",
        "Monthly"
    ];
    /// <summary>
    /// Null means not loaded yet. OnSecuredAsync fetches only the lists that are still null, so a
    /// repeated callback does not fetch them again.
    /// </summary>
    private List<ContractViewModel>? _contracts;
    private List<PurchaseGroupItemDto>? _purchaseGroupList;
    private List<PpProductItemDto>? _productList;

    /// <summary>
    /// Returns a new empty list while nothing is loaded, so rendering never sees null. Items added
    /// to that empty list are not kept.
    /// </summary>
    public List<ContractViewModel> ContractList => _contracts ?? new List<ContractViewModel>();
    public List<PurchaseGroupItemDto> PurchaseGroupList => _purchaseGroupList ?? new List<PurchaseGroupItemDto>();
    public List<PpProductItemDto> ProductList => _productList ?? new List<PpProductItemDto>();

    /// <summary>
    /// Clears the selection and resets the initial grid instance before the first render.
    /// </summary>
    protected override void OnInitialized()
    {
        _selectedContract.Clear();
        _alsalioDataGrid.OnResetClick();
    }
    /// <summary>
    /// The finally block clears _loading even when the action throws. The exception still
    /// propagates, so StateHasChanged runs only after the action succeeds and only when updateState
    /// is true.
    /// </summary>
    private async Task RunLoadingAsync(Func<Task> action, bool updateState = false)
    {
        _loading = true;
        try
        {
            await action();
        }
        finally
        {
            _loading = false;
        }

        if (updateState)
        {
            StateHasChanged();
        }
    }

    /// <summary>
    /// Called by the secure page with the organisation's service. The stored service must be set
    /// before any loader runs, because the loaders read _orgService.
    /// </summary>
    private async Task OnSecuredAsync(OrgService orgService)
    {
        _orgService = orgService;


        // The three loads run one after another. updateState is left false, so no extra render is
        // requested here.
        await RunLoadingAsync(async () =>
        {
            if (_productList == null)
            {
                var products = await GetProductList();
                _productList = products ?? new List<PpProductItemDto>();
            }

            if (_contracts == null)
            {
                var contracts = await GetContractItems();
                _contracts = contracts ?? new List<ContractViewModel>();
            }

            if (_purchaseGroupList == null)
            {
                var groups = await GetPurchaseGroupList();
                _purchaseGroupList = groups ?? new List<PurchaseGroupItemDto>();
            }

            // Cleared only after all three lists exist, so the placeholder stays until every load
            // has finished.
            _isFirstLoad = false;
        });

        // Runs after the loads because SetFilterItems reads ProductList and PurchaseGroupList. It
        // runs only once, so the filter items built first are kept.
        if (_filterItems.Count == 0)
        {
            SetFilterItems();
        }
    }

    /// <summary>
    /// Chooses the endpoint with a property pattern. Only a user who is both system admin and owner
    /// gets the global product list. For example, an admin who is not owner, or a null UserDataDto,
    /// fails the pattern and gets the organisation-scoped list.
    /// </summary>
    private async Task<List<PpProductItemDto>?> GetProductList()
    {
        var productList = new List<PpProductItemDto>();
        if (_orgService!.UserDataDto is not { IsSystemAdmin: true, IsOwner: true })
        {
            var result = await RunAsync(() => PortalService.Api
                .Org[OrgCode]
                .PurchaseContract.ListProductsAsync(new PpProductQueryDto()));

            productList = result?.Items ?? new List<PpProductItemDto>();
        }
        else
        {
            var result = await RunAsync(
                () => PortalService.Api.Core.PpProduct.ListAsync());
            productList = result?.Items ?? new List<PpProductItemDto>();
        }

        return productList;
    }

    /// <summary>
    /// If _orgService is null, the lambda yields a null task and awaiting it throws. RunAsync
    /// catches that, so this method returns an empty list.
    /// </summary>
    private async Task<List<PurchaseGroupItemDto>> GetPurchaseGroupList()
    {
        var result = await RunAsync(() => _orgService?.Api.PurchaseGroup.ListAsync());
        return result?.Items ?? new List<PurchaseGroupItemDto>();
    }

    /// <summary>
    /// Returns default for a null delegate and for any exception. Callers therefore read null as
    /// "no data" and fall back to an empty list.
    /// </summary>
    private async Task<T?> RunAsync<T>(Func<Task<T?>>? func)
    {
        if (func == null)
        {
            return default;
        }

        try
        {
            return await func();
        }
        catch
        {
            return default;
        }
    }

    /// <summary>
    /// Each item's own ValuesChanged does nothing, because changes arrive through the group-level
    /// FilterValuesChanged. The status list holds every PPStatusEnum name except one named "Null",
    /// and products are offered by ProductCode and groups by name.
    /// </summary>
    private void SetFilterItems()
    {
        _filterItems = new List<AlsalioFilterItem>(4)
        {
            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = _periodFilterKey,
                ValuesChanged = _ => Task.CompletedTask,
                DataList = AvailableDatePeriod,
                GridStyle = FilterGridStyle,
                Width = 3
            },
            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = _productFilterKey,
                ValuesChanged = _ => Task.CompletedTask,
                DataList = ProductList?.Select(p => p.ProductCode).ToList() ?? [],
                GridStyle = FilterGridStyle,
                Width = 3
            },
            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = _statusFilterKey,
                ValuesChanged = _ => Task.CompletedTask,
                DataList = Enum.GetValues(typeof(PPStatusEnum))
                    .Cast<PPStatusEnum>()
                    .Select(s => s.ToString())
                    .Where(it => it != "Null")
                    .ToList(),
                GridStyle = FilterGridStyle,
                Width = 3
            },
            new()
            {
                FilterType = AlsalioFilterType.Select,
                Label = _ppGroupFilterKey,
                ValuesChanged = _ => Task.CompletedTask,
                DataList = PurchaseGroupList.Select(g => g.PurchaseGroupName).ToList(),
                GridStyle = FilterGridStyle,
                Width = 3
            }
        };
    }


    /// <summary>
    /// Stores the new query and raises the flag but fetches nothing. Rows change only when Search
    /// or Load more is clicked.
    /// </summary>
    private async Task FilterValuesChanged(Dictionary<string, string> values)
    {
        _contractQuery = ToContractsQueryDto(values);
        _queryChanged = true;
        await Task.CompletedTask;
    }

    /// <summary>
    /// Builds a fresh page-1 query, so values cleared in the filters also drop out of the query.
    /// For example, Period "Quarterly" with an empty Product gives Period "Q" and leaves
    /// ProductCode unset. An unknown period leaves Period at its default.
    /// </summary>
    private PurchaseContractQueryDto ToContractsQueryDto(Dictionary<string, string> filterItems)
    {
        var query = new PurchaseContractQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };

        if (filterItems.TryGetValue(_periodFilterKey, out var period) && !string.IsNullOrEmpty(period))
        {
            query.Period = period switch
            {
                "Financial Year" => "FY",
                "Calendar Year" => "CY",
                "Quarterly" => "Q",
                "Monthly" => "M",
                _ => query.Period
            };
        }

        if (filterItems.TryGetValue(_productFilterKey, out var product) && !string.IsNullOrEmpty(product))
        {
            query.ProductCode = product;
        }

        if (filterItems.TryGetValue(_statusFilterKey, out var status) && !string.IsNullOrEmpty(status))
        {
            // The status options come from the enum names in SetFilterItems, so Parse maps each
            // choice back to its value.
            query.Status = (PPStatusEnum)Enum.Parse(typeof(PPStatusEnum), status);
        }

        if (filterItems.TryGetValue(_ppGroupFilterKey, out var ppGroup) && !string.IsNullOrEmpty(ppGroup))
        {
            query.GroupName = ppGroup;
        }

        return query;
    }

    /// <summary>
    /// Restarts paging at page 1 and replaces the rows instead of appending. It then clears the
    /// selection and grid state that belonged to the old rows and re-renders.
    /// </summary>
    private async void OnLookupContracts()
    {
        _queryChanged = false;

        _loading = true;

        _contractQuery.PageNum = 1;
        _contracts = await GetContractItems();

        _loading = false;
        _selectedContract.Clear();
        _alsalioDataGrid.OnResetClick();
        StateHasChanged();
    }

    private async void OnLoadMoreContracts()
    {
        // After a filter change the rows no longer match the query, so start again from page 1.
        if (_queryChanged)
        {
            OnLookupContracts();
            return;
        }
        _loading = true;

        // Asks for the page after the one last returned. For example, after page 2 of 5 it
        // requests page 3.
        _contractQuery.PageNum = _currentPage + 1;
        var newContracts = await GetContractItems();
        // Earlier pages stay first. A failed fetch returns an empty list, so the rows already
        // shown are kept. If _contracts is still null it stays null.
        _contracts = _contracts?.Concat(newContracts).ToList();

        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Besides returning rows, it overwrites _totalPage, _currentPage and _showLoadMore from the
    /// response. Examples: TotalPages 3 with PageNum 1 shows the link, TotalPages 3 with PageNum 3
    /// hides it, and TotalPages 0 hides it. On an exception only the message is written to the
    /// console, the paging fields keep their old values, and an empty list is returned.
    /// </summary>
    private async Task<List<ContractViewModel>> GetContractItems()
    {
        var contractList = new List<ContractViewModel>();

        try
        {
            var contracts = await _orgService?.Api.PurchaseContract.ListAsync(_contractQuery)!;
            _totalPage = contracts.TotalPages;
            _currentPage = contracts.PageNum;
            _showLoadMore = _totalPage > 0 && _totalPage != _currentPage;

            // A zero TotalCount skips the mapping and returns the empty list.
            if (contracts.TotalCount != 0)
                contractList = contracts.Items.Select(ToContractViewModel).ToList();

            _isFirstLoad = false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }

        return contractList;
    }

    /// <summary>
    /// Only the first product code is shown, and an empty ProductCodes list throws. That exception
    /// is caught in GetContractItems, which then returns an empty page. A missing status becomes an
    /// empty string.
    /// </summary>
    private ContractViewModel ToContractViewModel(PurchaseContractItemDto contractItemDto)
    {
        return new ContractViewModel
        {
            ContractNumber = contractItemDto.ContractNumber,
            ProductCode = contractItemDto.ProductCodes.First(),
            ProgressivePurchaseGroup = contractItemDto.PpGroupName,
            Region = contractItemDto.Region,
            Status = contractItemDto.ContractStatus.HasValue
                ? contractItemDto.ContractStatus.ToString()
                : string.Empty
        };
    }

    /// <summary>
    /// For example, OrgCode "abc" and contract "C-1" give "/org/abc/Agreement/C-1". The contract
    /// number is inserted unencoded.
    /// </summary>
    private string GetContractDetailUrl(ContractViewModel contractViewModel)
    {
        return $"/org/{OrgCode}/Agreement/{contractViewModel.ContractNumber}";
    }

    /// <summary>
    /// Sequence numbers are fixed literals, so the renderer can match frames between renders. The
    /// secure page receives the resource, the Read permission, the OnSecuredAsync callback and the
    /// secured content as ChildContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioContainer>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<AlsalioBreadCrumbAuto>(2);
            container.CloseComponent();
            container.OpenComponent<AlsalioSecurePage>(4);
            container.AddComponentParameter(5, "Org", OrgCode);
            container.AddComponentParameter(6, "Resource", "/org/pp/agreements");
            container.AddComponentParameter(7, "Permission", Permission.Read);
            container.AddComponentParameter(8, "OnSecuredAsync", (Func<OrgService, Task>)OnSecuredAsync);
            container.AddAttribute(9, "ChildContent", (RenderFragment)BuildSecuredContent);
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildSecuredContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioPageTitle>(10);
        builder.AddComponentParameter(11, "Title", "Agreements");
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(13);
        builder.AddComponentParameter(14, "Style", "padding: 20px; margin-top: 20px;");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)BuildPaperContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// The filter group is always rendered, even during the first load. The wrapper div keeps a
    /// fixed 4px height, so the layout does not jump when the progress bar appears or disappears.
    /// </summary>
    private void BuildPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioFilterGroup>(16);
        builder.AddComponentParameter(17, "FilterValuesChanged", (Func<Dictionary<string, string>, Task>)FilterValuesChanged);
        builder.AddComponentParameter(18, "FilterItems", _filterItems);
        builder.AddComponentParameter(19, "ClearGridStyle", "margin-top:32px; margin-left:10px");
        builder.AddAttribute(20, "AlsalioGridFilterGroupActionsTemplate", (RenderFragment)BuildFilterActions);
        builder.AddComponentReferenceCapture(31, value => _alsalioFilterGroupRef = (AlsalioFilterGroup)value);
        builder.CloseComponent();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "style", "height: 4px");
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(35);
            builder.AddComponentParameter(36, "Color", Color.Primary);
            builder.AddComponentParameter(37, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // The early return skips the toolbar and grid until the first load is finished.
        if (_isFirstLoad)
        {
            builder.AddMarkupContent(38, "<div style=\"width: 100%\"><dotlottie-player src=\"https://lottie.host/009910a7-88f6-4a5f-aedb-b98bc8df970b/2DKk4oM87K.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 700px; height: 700px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>");
            return;
        }

        builder.OpenComponent<MudPaper>(39);
        builder.AddComponentParameter(40, "Style", "margin-bottom: 5px;");
        builder.AddAttribute(41, "ChildContent", (RenderFragment)BuildToolbar);
        builder.CloseComponent();

        // The grid is bound to ContractList, so a re-render after a lookup or load-more shows the
        // new rows.
        builder.OpenComponent<AlsalioDataGrid>(65);
        builder.AddComponentParameter(66, "Selection", false);
        builder.AddComponentParameter(67, "Items", ContractList);
        builder.AddAttribute(68, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildColumns);
        builder.AddComponentReferenceCapture(93, value => _alsalioDataGrid = (AlsalioDataGrid)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Puts the Search Agreements button into the filter group's actions slot and wires it to
    /// OnLookupContracts.
    /// </summary>
    private void BuildFilterActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(21);
        builder.AddComponentParameter(22, "Elevation", 0);
        builder.AddComponentParameter(23, "Style", "margin:24px 0; padding: 12px 0 0 0 ");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudButton>(25);
            paper.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLookupContracts));
            paper.AddComponentParameter(27, "Variant", Variant.Filled);
            paper.AddComponentParameter(28, "Color", Color.Primary);
            paper.AddAttribute(29, "ChildContent", (RenderFragment)(button => button.AddContent(30, "Search Agreements")));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudToolBar>(42);
        builder.AddComponentParameter(43, "Dense", true);
        builder.AddComponentParameter(44, "Style", "padding:0 5px; background-color: var(--mud-palette-background-grey)");
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenElement(46, "div");
            toolbar.AddAttribute(47, "style", "padding: 14px; display: flex");

            toolbar.OpenComponent<MudIcon>(48);
            toolbar.AddComponentParameter(49, "Size", Size.Small);
            toolbar.AddComponentParameter(50, "Style", "margin:4px 10px 0 0");
            toolbar.AddComponentParameter(51, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M12,6c1.93,0,3.5,1.57,3.5,3.5 c0,1.93-1.57,3.5-3.5,3.5s-3.5-1.57-3.5-3.5C8.5,7.57,10.07,6,12,6z M19,19H5v-0.23c0-0.62,0.28-1.2,0.76-1.58 C7.47,15.82,9.64,15,12,15s4.53,0.82,6.24,2.19c0.48,0.38,0.76,0.97,0.76,1.58V19z\"/></g>");
            toolbar.CloseComponent();

            toolbar.OpenComponent<AlsalioText>(53);
            toolbar.AddComponentParameter(54, "Style", "margin-top: 2px");
            toolbar.AddComponentParameter(55, "FontWeight", TextFontWeight.Bold);
            toolbar.AddAttribute(56, "ChildContent", (RenderFragment)(text =>
            {
                // Counts the rows loaded so far, not the server total. For example, after two full
                // pages it shows twice Options.MaxPageSize.
                text.AddContent(57, ContractList.Count);
                text.AddContent(58, " Agreements");
            }));
            toolbar.CloseComponent();

            if (_showLoadMore)
            {
                toolbar.OpenComponent<MudLink>(59);
                toolbar.AddComponentParameter(60, "Style", "margin: 2px 0 0 10px");
                toolbar.AddComponentParameter(61, "Color", Color.Primary);
                toolbar.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnLoadMoreContracts()));
                toolbar.AddAttribute(63, "ChildContent", (RenderFragment)(link => link.AddContent(64, "Load more")));
                toolbar.CloseComponent();
            }

            toolbar.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The first column links each contract number to its detail page and sorts by that number. The
    /// other four columns bind string properties of the view model directly.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<ContractViewModel>>(69);
        builder.AddComponentParameter(70, "SortBy", new Func<ContractViewModel, object>(x => x.ContractNumber));
        builder.AddComponentParameter(71, "Title", "Agreement Number");
        builder.AddAttribute(72, "CellTemplate", (RenderFragment<CellContext<ContractViewModel>>)(context => cell =>
        {
            cell.OpenComponent<MudLink>(73);
            cell.AddComponentParameter(74, "Href", GetContractDetailUrl(context.Item));
            cell.AddAttribute(75, "ChildContent", (RenderFragment)(link => link.AddContent(76, context.Item.ContractNumber)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ContractViewModel, string>>(78);
        builder.AddComponentParameter(79, "Property", (Expression<Func<ContractViewModel, string>>)(x => x.ProductCode));
        builder.AddComponentParameter(80, "Title", "Product Code");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ContractViewModel, string>>(82);
        builder.AddComponentParameter(83, "Property", (Expression<Func<ContractViewModel, string>>)(x => x.ProgressivePurchaseGroup));
        builder.AddComponentParameter(84, "Title", "PP Group");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ContractViewModel, string>>(86);
        builder.AddComponentParameter(87, "Property", (Expression<Func<ContractViewModel, string>>)(x => x.Region));
        builder.AddComponentParameter(88, "Title", "Region");
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ContractViewModel, string>>(90);
        builder.AddComponentParameter(91, "Property", (Expression<Func<ContractViewModel, string>>)(x => x.Status));
        builder.AddComponentParameter(92, "Title", "Status");
        builder.CloseComponent();
    }
}
