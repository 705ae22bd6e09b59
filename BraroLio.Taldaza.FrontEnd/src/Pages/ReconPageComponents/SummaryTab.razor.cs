/*
 * Shows reconciliation results grouped by NMI in a server-paged MudBlazor data grid, with a
 * toolbar for NMI search, participant choice and invoice period. For each page, sort or reload,
 * the grid calls LoadTaldazaReconciliationData. That method passes the grid state and the fields
 * _searchString, _selectedDistributor and _dateRange through GenerateQuery, then asks the service
 * created in OnParametersSetAsync for one page of rows. Toolbar controls write into those fields,
 * and only a search change or the Filter button reloads the grid through the captured _dataGrid
 * reference. The render tree is built by hand, so each builder call carries a fixed sequence
 * number.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

public class SummaryTab : ComponentBase
{
    /// <summary>
    /// SVG markup used as the search field's adornment icon; the next two constants feed the Filter
    /// button and each row's details link.
    /// </summary>
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string FilterIcon = "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.27,8.2,10,13,10,13v6c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-6c0,0,3.72-4.8,5.74-7.39 C20.25,4.95,19.78,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>";
    private const string OpenDetailsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><polygon points=\"6,6 6,8 14.59,8 5,17.59 6.41,19 16,9.41 16,18 18,18 18,6\"/></g>";

    /// <summary>
    /// Organisation code used both to create the service and to build each row's details link.
    /// </summary>
    [Parameter] public string OrgCode { get; set; } = string.Empty;

    /// <summary>
    /// Options for the Participant select; when it is empty at load time, the list is fetched from
    /// the service and replaces this value.
    /// </summary>
    [Parameter] public List<DistributorItemDto> Distributors { get; set; } = [];
    
    [Inject] private ITaldazaServiceFactory ServiceFactory  {get;set;} = null!;
    
    /// <summary>
    /// Receives the readable error text whenever loading a page throws.
    /// </summary>
    [Parameter] public EventCallback<string> OnError { get; set; }

    /// <summary>
    /// Reassigned in OnParametersSetAsync, which runs before this component renders the grid, so
    /// the grid's data requests find it set.
    /// </summary>
    private ITaldazaService _taldazaService = null!;
    /// <summary>
    /// Last load error message, kept after it is reported through OnError.
    /// </summary>
    private string _pageLoadError = string.Empty;
    /// <summary>
    /// Distributor code sent as the query filter; it is the empty string when no distributors are
    /// known.
    /// </summary>
    private string _selectedDistributor = string.Empty;
    private string _searchString = string.Empty;
    /// <summary>
    /// Starts as a non-null instance so reload calls have an object to use; the reference capture
    /// in BuildRenderTree replaces it with the rendered grid.
    /// </summary>
    private MudDataGrid<ReconResultsNmiDto> _dataGrid = new();

    /// <summary>
    /// Default invoice period runs from three months before the component was created up to its
    /// creation time, both in local time.
    /// </summary>
    private DateRange _dateRange = new(
        DateTime.Now.AddMonths(-3),
        DateTime.Now
    );
    
    /// <summary>
    /// These titles are also the keys of sortMap in GenerateQuery. Renaming a title changes which
    /// sort keys get translated to server field names.
    /// </summary>
    private string _sortableDiffTotalColumnName = "Diff Amount";
    private string _sortableDiffQtyColumnName = "Diff Qty";

    /// <summary>
    /// Runs each time the parent passes parameters. A new OrgCode therefore gets a new service, and
    /// the selected participant is reset to the first distributor's code, or empty when the list is
    /// empty.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        _taldazaService = ServiceFactory.CreateService(OrgCode);
        _selectedDistributor = Distributors.FirstOrDefault()?.DistributorCode ?? string.Empty;

        return base.OnParametersSetAsync();
    }
    
    /// <summary>
    /// Participant and period changes only update fields; this reload is what sends them to the
    /// server.
    /// </summary>
    private async Task OnFilterClicked()
    {
        await _dataGrid.ReloadServerData();
    }
    
    /// <summary>
    /// Called when the search field commits its value; the field is stored before the reload
    /// because GenerateQuery reads _searchString.
    /// </summary>
    private async Task OnSearchStringChanged(string value)
    {
        _searchString = value;
        await _dataGrid.ReloadServerData();
    }

    /// <summary>
    /// ServerData callback for the grid. On success it returns the page straight from the try
    /// block. On any exception it reports the message through OnError, re-renders and returns an
    /// empty GridData, so the grid shows no rows.
    /// </summary>
    private async Task<GridData<ReconResultsNmiDto>> LoadTaldazaReconciliationData(GridState<ReconResultsNmiDto> state)
    {
        try
        {
            // Loads distributors only when the parent supplied none. The first code becomes the
            // filter before GenerateQuery runs, so this same request already uses it.
            if (Distributors.Count == 0)
            {
                var distributorQueryResponse = await _taldazaService.Distributor.ListAsync(new DistributorQueryDto());
                Distributors = distributorQueryResponse.Items;
                _selectedDistributor = Distributors.FirstOrDefault()?.DistributorCode ?? string.Empty;
            }

            var query = GenerateQuery(state);

            var queryResponse = await _taldazaService.ReconciliationResult.ListGroupedNmiAsync(query);
                
            // TotalItems drives the pager's page count, independent of how many items this page
            // holds.
            return new GridData<ReconResultsNmiDto>
            {
                Items = queryResponse.Items,
                TotalItems = queryResponse.TotalCount,
            };
        }
        catch (Exception e)
        {
            _pageLoadError = ExceptionHelpers.GetExceptionMessage(e);
            await OnError.InvokeAsync(_pageLoadError);
        }
        
        // Only reached after an exception, because the success path returns inside the try block.
        StateHasChanged();
        return new GridData<ReconResultsNmiDto>();
    }

    /// <summary>
    /// Combines grid paging and sorting with the toolbar fields into one server query.
    /// </summary>
    private ReconciliationResultQueryDto GenerateQuery(GridState<ReconResultsNmiDto> state)
    {
        // Only the two sortable diff columns have entries; any other sort key passes through
        // unchanged.
        var sortMap = new Dictionary<string, string>
        {
            { _sortableDiffTotalColumnName, "DiffTotal" },
            { _sortableDiffQtyColumnName, "DiffQuantity" }
        };
        
        // Each sort definition becomes "field ASC" or "field DESC", and the results are joined
        // with a comma and space. For example, Diff Amount descending then Diff Qty ascending
        // gives "DiffTotal DESC, DiffQuantity ASC"; no sort definitions give an empty string.
        var orderByStr = string.Join(", ",
            state.SortDefinitions.Select(x => 
                sortMap.ContainsKey(x.SortBy) ? $"{sortMap[x.SortBy]} {(x.Descending ? "DESC" : "ASC")}" : $"{x.SortBy} {(x.Descending ? "DESC" : "ASC")}")
        );
        
        var query = new ReconciliationResultQueryDto()
        {
            PageNum = state.Page + 1,  // MudBlazor use base 0 while Portal.Model uses base 1
            PageSize = state.PageSize,
            DistributorCode = _selectedDistributor,
            PeriodStartDate = _dateRange.Start,
            PeriodToDate = _dateRange.End,
            OrderBy = orderByStr
        };
        
        // Search stays unset when the box is empty, so no NMI filter is sent.
        if (!string.IsNullOrEmpty(_searchString))
        {
            query.Search = _searchString;
        }

        return query;
    }

    /// <summary>
    /// Sequence numbers are fixed per call site and split into ranges. The toolbar uses 13 to 76,
    /// the columns 78 to 186, and the pager and reference capture 187 to 189, so no two call sites
    /// share a number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Inline style that lets the grid toolbar wrap its controls onto more lines and grow in
        // height.
        builder.AddMarkupContent(0, "<style>\r\n    .mud-table-toolbar {\r\n        flex-wrap: wrap;\r\n        height: inherit;\r\n    }\r\n</style>\r\n\r\n");

        builder.OpenComponent<MudDataGrid<ReconResultsNmiDto>>(1);
        // The grid asks this delegate for every page, so paging and sorting are done on the
        // server.
        builder.AddComponentParameter(2, "ServerData", new Func<GridState<ReconResultsNmiDto>, Task<GridData<ReconResultsNmiDto>>>(LoadTaldazaReconciliationData));
        builder.AddComponentParameter(3, "Elevation", 0);
        // Fifty is the PageSize that GenerateQuery sends until the user picks another size in the
        // pager.
        builder.AddComponentParameter(4, "RowsPerPage", 50);
        builder.AddComponentParameter(5, "Filterable", false);
        builder.AddComponentParameter(6, "Height", "70vh");
        builder.AddComponentParameter(7, "Dense", true);
        builder.AddComponentParameter(8, "FixedHeader", true);
        builder.AddComponentParameter(9, "ShowColumnOptions", false);
        builder.AddComponentParameter(10, "Virtualize", false);
        // Culture used when the columns apply their currency and number formats.
        builder.AddComponentParameter(11, "Culture", CurrencyHelper.Culture);
        builder.AddAttribute(12, "ToolBarContent", (RenderFragment)BuildToolBar);
        builder.AddAttribute(77, "Columns", (RenderFragment)BuildColumns);
        builder.AddAttribute(187, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudDataGridPager<ReconResultsNmiDto>>(188);
            pager.CloseComponent();
        }));
        // Captures the rendered grid so the Filter button and search field can call
        // ReloadServerData on it.
        builder.AddComponentReferenceCapture(189, value => _dataGrid = (MudDataGrid<ReconResultsNmiDto>)value);
        builder.CloseComponent();

        builder.AddMarkupContent(190, "\r\n\r\n");

        // Footnote row shown below the grid.
        builder.OpenElement(191, "div");
        builder.AddAttribute(192, "class", "d-flex flex-wrap mt-4");
        builder.OpenComponent<MudGrid>(193);
        builder.AddAttribute(194, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(195);
            grid.AddComponentParameter(196, "xs", 6);
            grid.AddComponentParameter(197, "sm", 6);
            grid.AddComponentParameter(198, "md", 4);
            grid.AddAttribute(199, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(200, "div");
                item.AddAttribute(201, "style", "display: flex; align-items: center; justify-content: flex-start");
                item.OpenComponent<MudText>(202);
                item.AddComponentParameter(203, "Class", "d-inline");
                item.AddComponentParameter(204, "Typo", Typo.body1);
                item.AddAttribute(205, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(206, "Diff: values are shown as Absolute values.")));
                item.CloseComponent();
                item.CloseElement();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the toolbar as four grid items: search box, Participant select, invoice period picker
    /// and Filter button.
    /// </summary>
    private void BuildToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(13);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(15);
            grid.AddComponentParameter(16, "xs", 6);
            grid.AddComponentParameter(17, "sm", 3);
            grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(19);
                item.AddComponentParameter(20, "FullWidth", false);
                item.AddComponentParameter(21, "Margin", Margin.Dense);
                item.AddComponentParameter(22, "Variant", Variant.Text);
                item.AddComponentParameter(23, "Value", _searchString);
                item.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchStringChanged));
                item.AddComponentParameter(25, "Placeholder", "Search by NMI");
                item.AddComponentParameter(26, "Adornment", Adornment.Start);
                // With Immediate off, ValueChanged fires when the entry is committed rather than
                // on every keystroke, and that is when OnSearchStringChanged reloads.
                item.AddComponentParameter(27, "Immediate", false);
                item.AddComponentParameter(28, "HelperText", "Press Enter ↵ to search");
                item.AddComponentParameter(29, "HelperTextOnFocus", true);
                item.AddComponentParameter(30, "AdornmentIcon", SearchIcon);
                item.AddComponentParameter(31, "IconSize", Size.Medium);
                item.AddComponentParameter(32, "Class", "mb-0");
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(34);
            grid.AddComponentParameter(35, "xs", 6);
            grid.AddComponentParameter(36, "sm", 3);
            grid.AddAttribute(37, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudSelect<string>>(38);
                item.AddComponentParameter(39, "Label", "Participant");
                item.AddComponentParameter(40, "AnchorOrigin", Origin.BottomCenter);
                item.AddComponentParameter(41, "Variant", Variant.Text);
                item.AddComponentParameter(42, "Dense", true);
                item.AddComponentParameter(43, "Margin", Margin.Dense);
                item.AddComponentParameter(44, "FullWidth", false);
                item.AddComponentParameter(45, "Value", _selectedDistributor);
                // Only stores the choice; it takes effect on the next reload from Filter or a
                // search change.
                item.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _selectedDistributor = value));
                item.AddAttribute(47, "ChildContent", (RenderFragment)(select =>
                {
                    // One option per distributor, and each option both shows and returns the
                    // distributor code.
                    foreach (var distributor in Distributors)
                    {
                        select.OpenComponent<MudSelectItem<string>>(48);
                        select.AddComponentParameter(49, "Value", distributor.DistributorCode);
                        select.AddAttribute(50, "ChildContent", (RenderFragment)(option =>
                            option.AddContent(51, distributor.DistributorCode)));
                        select.CloseComponent();
                    }
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(53);
            grid.AddComponentParameter(54, "xs", 6);
            grid.AddComponentParameter(55, "sm", 4);
            grid.AddAttribute(56, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudDateRangePicker>(57);
                item.AddComponentParameter(58, "Label", "Invoice Period");
                item.AddComponentParameter(59, "PickerVariant", PickerVariant.Inline);
                item.AddComponentParameter(60, "Margin", Margin.Dense);
                item.AddComponentParameter(61, "DateRange", _dateRange);
                // As with the participant, the new range is applied only on the next reload.
                item.AddComponentParameter(62, "DateRangeChanged", EventCallback.Factory.Create<DateRange>(this, (DateRange value) => _dateRange = value));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(64);
            grid.AddComponentParameter(65, "xs", 2);
            grid.AddComponentParameter(66, "sm", 1);
            grid.AddAttribute(67, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudButton>(68);
                item.AddComponentParameter(69, "Size", Size.Medium);
                item.AddComponentParameter(70, "Variant", Variant.Outlined);
                item.AddComponentParameter(71, "Class", "mr-2");
                item.AddComponentParameter(72, "StartIcon", FilterIcon);
                item.AddComponentParameter(73, "Color", Color.Primary);
                // Reloads the grid so the stored participant and period reach GenerateQuery.
                item.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFilterClicked));
                item.AddAttribute(75, "ChildContent", (RenderFragment)(button => button.AddContent(76, "Filter")));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the columns: the NMI with a details link, then Billed, Taldaza and Diff values for
    /// amount, quantity, energy, demand and other charges.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<ReconResultsNmiDto>>(78);
        builder.AddComponentParameter(79, "Title", "Nmi");
        // Not sortable; only the two diff columns whose titles are sortMap keys are.
        builder.AddComponentParameter(80, "Sortable", (bool?)false);
        builder.AddComponentParameter(81, "Filterable", (bool?)false);
        builder.AddComponentParameter(82, "ShowColumnOptions", (bool?)false);
        builder.AddAttribute(83, "CellTemplate", (RenderFragment<CellContext<ReconResultsNmiDto>>)(context => cell =>
        {
            cell.OpenComponent<MudStack>(84);
            cell.AddComponentParameter(85, "Row", true);
            cell.AddAttribute(86, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(87);
                stack.AddComponentParameter(88, "Typo", Typo.body1);
                stack.AddAttribute(89, "ChildContent", (RenderFragment)(text => text.AddContent(90, context.Item.Nmi)));
                stack.CloseComponent();

                stack.OpenComponent<MudIconButton>(92);
                stack.AddComponentParameter(93, "Size", Size.Small);
                stack.AddComponentParameter(94, "Color", Color.Info);
                stack.AddComponentParameter(95, "Icon", OpenDetailsIcon);
                // Link target built from the org code and the row's invoice numbers.
                stack.AddComponentParameter(96, "Href", UrlHelpers.GetInvoicesReconciliationDetailsUrl(OrgCode, context.Item.TaldazaInvoiceNumbers));
                stack.CloseComponent();
            }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        // Each call uses five sequence numbers, the column at the given one and its parameters at
        // the next four. Steps of 6 keep the ranges apart; for example 98 covers 98 to 102, and
        // the next call starts at 104.
        AddPropertyColumn(builder, 98, x => x.BilledTotal, "Billed Amount", false, "C");
        AddPropertyColumn(builder, 104, x => x.TaldazaTotal, "Taldaza Amount", false, "C");
        // The title comes from the field so that it matches the sortMap key used in GenerateQuery.
        AddPropertyColumn(builder, 110, x => x.DiffTotal, _sortableDiffTotalColumnName, true, "C");

        // N3 shows quantities with three decimal places, while C formats amounts as currency in
        // the grid's culture.
        AddPropertyColumn(builder, 116, x => x.BilledQuantity, "Billed Qty", false, "N3");
        AddPropertyColumn(builder, 122, x => x.TaldazaQuantity, "Taldaza Qty", false, "N3");
        AddPropertyColumn(builder, 128, x => x.DiffQuantity, _sortableDiffQtyColumnName, true, "N3");

        AddPropertyColumn(builder, 134, x => x.BilledEnergy, "Billed Energy", false, "C");
        AddPropertyColumn(builder, 140, x => x.TaldazaEnergy, "Taldaza Energy", false, "C");
        AddPropertyColumn(builder, 146, x => x.DiffEnergy, "Diff Energy", false, "C");

        AddPropertyColumn(builder, 152, x => x.BilledDemand, "Billed Demand", false, "C");
        AddPropertyColumn(builder, 158, x => x.TaldazaDemand, "Taldaza Demand", false, "C");
        AddPropertyColumn(builder, 164, x => x.DiffDemand, "Diff Demand", false, "C");

        AddPropertyColumn(builder, 170, x => x.BilledOther, "Billed Other", false, "C");
        AddPropertyColumn(builder, 176, x => x.TaldazaOther, "Taldaza Other", false, "C");
        AddPropertyColumn(builder, 182, x => x.DiffOther, "Diff Other", false, "C");
    }

    /// <summary>
    /// Adds one decimal property column and uses sequence through sequence plus 4, so callers must
    /// leave that gap before the next call.
    /// </summary>
    private static void AddPropertyColumn(RenderTreeBuilder builder, int sequence,
        Expression<Func<ReconResultsNmiDto, decimal>> property, string title, bool sortable, string format)
    {
        builder.OpenComponent<PropertyColumn<ReconResultsNmiDto, decimal>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Property", property);
        builder.AddComponentParameter(sequence + 2, "Title", title);
        // Cast to bool? so the value matches the column's nullable parameter type.
        builder.AddComponentParameter(sequence + 3, "Sortable", (bool?)sortable);
        builder.AddComponentParameter(sequence + 4, "Format", format);
        builder.CloseComponent();
    }
}
