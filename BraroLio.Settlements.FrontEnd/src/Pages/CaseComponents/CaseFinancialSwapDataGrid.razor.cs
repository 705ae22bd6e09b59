/*
 * Shows a read-only MudBlazor grid of case finance detail rows for one participant and settlement
 * case, with the render tree built in code instead of markup. Each time parameters are set, it
 * gets a settlement service and loads rows into _serverData. FetchTableData then sorts and
 * optionally filters those rows into Elements, which the grid binds to. The search box's
 * ValueChanged calls FetchTableData again, so only that method reshapes what the grid shows. Cell
 * colours come from the per-section style functions, and each amount column's footer sums the grid
 * items that are not flagged ExcludeSum.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Linq.Expressions;
using BraroLio.Settlements.FrontEnd.Helpers;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseFinancialSwapDataGrid : ComponentBase
{
    /// <summary>
    /// Each section has a colour pair. The plain shade is for detail rows and the darker shade is
    /// for summary rows, chosen by the style functions below.
    /// </summary>
    private const string _diffColor = "#ffe6e6";
    private const string _diffSummaryColor = "#ffcccc";
    private const string _revColor = "#e6ffe6";
    private const string _revSummaryColor = "#ccffcc";
    private const string _mainColor = "#e6f1ff";
    private const string _mainSummaryColor = "#cce2ff";
    private const string _invoiceDetailColor = "white";
    private const string _invoiceDetailSummaryColor = "#f2f2f2";

    /// <summary>
    /// SVG path markup, passed unchanged to the search field's AdornmentIcon.
    /// </summary>
    private const string _searchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";


    /// <summary>
    /// The grid binds to this sequence. FetchTableData replaces it and never changes it in place.
    /// The sequence is a deferred LINQ query, so sorting and filtering run each time the grid
    /// enumerates it.
    /// </summary>
    IEnumerable<CaseFinanceDetailItemDto> Elements = new List<CaseFinanceDetailItemDto>();
    /// <summary>
    /// Holds the raw rows from the last successful load. It is replaced only in
    /// OnParametersSetAsync and becomes an empty list when loading fails.
    /// </summary>
    private List<CaseFinanceDetailItemDto> _serverData = new();
    private string _search = string.Empty;
    /// <summary>
    /// Starts true, so the Hidden value passed to the revision and total columns is false and those
    /// columns are shown.
    /// </summary>
    private bool _revisionData = true;
    private bool _showTotals;

    [Inject]
    private ISettlementOrgClientServiceProvider SettlementClient { get; set; }

    [Inject]
    private ISnackbar _snackbar {get;set;}

    [Parameter, EditorRequired]
    public string ParticipantCode { get; set; }

    [Parameter, EditorRequired]
    public int SettlementCase { get; set; }

    /// <summary>
    /// Assigned at the start of OnParametersSetAsync. GetServerData relies on it, so it must be set
    /// before any data is loaded.
    /// </summary>
    ISettlementService SettlementService { get; set; }

    /// <summary>
    /// Runs before any data has loaded. _serverData is still empty, so Elements becomes an empty
    /// query and the grid gets a non-null item list on first render.
    /// </summary>
    protected override void OnInitialized()
    {
        FetchTableData(_search);
    }


    /// <summary>
    /// Runs on every parameter change. It gets a fresh service and reloads rows, then reapplies the
    /// current search text so the filter survives the reload.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        SettlementService = await SettlementClient.GetSettlementService();
        await base.OnInitializedAsync();

        // For example, SettlementCase 0 or an empty ParticipantCode skips the load and shows an
        // error. Any rows loaded earlier stay in the grid.
        if (SettlementCase > 0 && !string.IsNullOrEmpty(ParticipantCode))
        {
            _serverData = await GetServerData();
            FetchTableData(_search);
        }
        else
        {
            _snackbar.ShowSnackBarError("Invalid settlement case details");

        }

    }


    /// <summary>
    /// Summary rows get the darker shade and bold text. The three amount sections also right-align
    /// their cells, while text columns keep the default alignment.
    /// </summary>
    Func<CaseFinanceDetailItemDto, string> _invoiceDetailsSectionStyleFunc => x =>
        GetCellStyle(x.IsSummary ? _invoiceDetailSummaryColor : _invoiceDetailColor, x.IsSummary);
    Func<CaseFinanceDetailItemDto, string> _mainSectionStyleFunc => x =>
        GetCellStyle(x.IsSummary ? _mainSummaryColor : _mainColor, x.IsSummary, alignment: "text-align: right;");
    Func<CaseFinanceDetailItemDto, string> _revSectionStyleFunc => x =>
        GetCellStyle(x.IsSummary ? _revSummaryColor : _revColor, x.IsSummary, alignment: "text-align: right;");
    Func<CaseFinanceDetailItemDto, string> _diffSectionStyleFunc => x =>
        GetCellStyle(x.IsSummary ? _diffSummaryColor : _diffColor, x.IsSummary, alignment: "text-align: right;");



    /// <summary>
    /// Summary rows pass true for isSummary, so they render bold. The alignment string is added as
    /// given, so it must be a complete CSS declaration ending in ";".
    /// </summary>
    private string GetCellStyle(string color, bool isSummary = false, string? alignment = null)
    {
        string weight = isSummary ? "font-weight:bold;" : string.Empty;
        // For example, GetCellStyle("#e6f1ff", true, "text-align: right;") gives
        // "background-color:#e6f1ff;border-color:#8c8c8c;max-width:250px;text-align:
        // right;font-weight:bold;".
        return ($"background-color:{color};border-color:#8c8c8c;max-width:250px;{alignment}{weight}");
    }

    /// <summary>
    /// Stores the new flag and rebuilds Elements using the current search text.
    /// </summary>
    void ShowTotalChanged(bool state)
    {
        _showTotals = state;
        FetchTableData(_search);
    }

    /// <summary>
    /// Saves the search text so the search field shows the same value on the next render. It then
    /// builds a query sorted by the five grouping fields, filters it, and sorts it finally by
    /// RowIndex.
    /// </summary>
    void FetchTableData(string search)
    {
        _search = search;
        IEnumerable<CaseFinanceDetailItemDto> elements = _serverData
            .AsEnumerable()
            .OrderBy(x => x.State)
            .ThenBy(x => x.Network)
            .ThenBy(x => x.MeterType)
            .ThenBy(x => x.ProfileType)
            .ThenBy(x => x.AccountCode);

        if (!string.IsNullOrEmpty(search))
        {
            // Both the search text and each field are lowercased, so "vic" matches "VIC". Only
            // AccountCode is null-checked, so the other four fields must be non-null when the
            // query runs.
            search = search.ToLower();
            elements = elements.Where(x => x.State.ToLower().Contains(search) ||
                                      x.Network.ToLower().Contains(search) ||
                                      x.MeterType.ToLower().Contains(search) ||
                                      x.ProfileType.ToLower().Contains(search) ||
                                      (x.AccountCode != null && x.AccountCode.ToLower().Contains(search)));
        }


        // LINQ OrderBy is a stable sort. RowIndex therefore decides the final order, and the
        // earlier five-key ordering only settles ties between rows with equal RowIndex.
        Elements = elements.OrderBy(x => x.RowIndex);
        // Asks for a re-render so the grid picks up the new Elements query.
        StateHasChanged();
    }


    private decimal GetCalculatedIndex(bool isLastRow, int currentRow, decimal suffix)
    {
        // Gives a decimal position relative to currentRow. With currentRow 4 and suffix 0.5, a
        // last row gets 5.5 and any other row gets 4.5.
        return isLastRow ?
            currentRow +
                 decimal.One  + suffix :
                 currentRow + suffix;
    }

    /// <summary>
    /// Adds the row's six amounts into the caller's array in place and returns that same array, so
    /// the array needs at least six slots. Slots 0 to 2 hold the main section and slots 3 to 5 the
    /// revision section.
    /// </summary>
    private decimal[] CalculateRunningTotal(CaseFinanceDetailItemDto e, decimal[] values)
    {

        values[0] += e.TniVolumeMwh;
        values[1] += e.RrnVolumeMwh;
        values[2] += e.SwapAmount;
        values[3] += e.RevTniVolumeMwh;
        values[4] += e.RevRrnVolumeMwh;
        values[5] += e.RevAmountMwh;

        return values;
    }

    /// <summary>
    /// Returns true when two rows differ at the named grouping level or any level above it, by
    /// comparing the concatenated keys. For example, "Network" compares State+Network, so rows in
    /// the same network but different states also count as different. Any other column name returns
    /// false.
    /// </summary>
    private bool CalculateSummary(CaseFinanceDetailItemDto e, CaseFinanceDetailItemDto eplus, string col) => col switch
    {
        "State" => e.State != eplus.State,
        "Network" => e.State + e.Network != eplus.State + eplus.Network,
        "MeterType" => e.State + e.Network + e.MeterType != eplus.State + eplus.Network + eplus.MeterType,
        "ProfileType" => e.State + e.Network + e.MeterType + e.ProfileType != eplus.State + eplus.Network + eplus.MeterType + eplus.ProfileType,
        "AccountCode" => $"{e.State}{e.Network}{e.MeterType}{e.ProfileType}{e.AccountCode}" !=
                         $"{eplus.State}{eplus.Network}{eplus.MeterType}{eplus.ProfileType}{eplus.AccountCode}",
        _ => false
    };

    /// <summary>
    /// If the call throws, it shows a snackbar and returns an empty list, so the grid shows no rows
    /// and the exception does not propagate.
    /// </summary>
    public async Task<List<CaseFinanceDetailItemDto>> GetServerData()
    {
        try
        {
            return await SettlementService.GetCaseFinanceData(ParticipantCode, SettlementCase);
        }
        catch (Exception)
        {
            _snackbar.ShowSnackBarError("Failed to load data from the server");
        }
        return new List<CaseFinanceDetailItemDto>();
    }

    /// <summary>
    /// The outer paper holds the search bar's paper and then the grid. Each nested builder and
    /// region numbers its sequence values from 0, which keeps render-tree diffing stable.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "pa-0 ma-0");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudPaper>(0);
            content.AddComponentParameter(1, "Elevation", 0);
            content.AddComponentParameter(2, "Class", "pa-0 ma-0 mt-1");
            content.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildSearchBar);
            content.CloseComponent();

            content.OpenRegion(4);
            BuildDataGrid(content);
            content.CloseRegion();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the search field inside a fixed-width grid row. The field's Value comes from _search,
    /// so the text stays in place across re-renders.
    /// </summary>
    private void BuildSearchBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Class", "row ps-0");
        builder.AddComponentParameter(2, "Style", "width:700px");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddComponentParameter(1, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(0);
                item.AddComponentParameter(1, "Class", "pa-1 pb-2");
                item.AddComponentParameter(2, "Style", "width:300px;");
                item.AddComponentParameter(3, "Value", _search);
                item.AddComponentParameter(4, "Label", "Search");
                item.AddComponentParameter(5, "Margin", Margin.Dense);
                // Because Immediate is false, MudBlazor commits the value when the field loses
                // focus or Enter is pressed, not on every keystroke.
                item.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, x => FetchTableData(x)));
                item.AddComponentParameter(7, "Immediate", false);
                item.AddComponentParameter(8, "IconSize", Size.Small);
                item.AddComponentParameter(9, "Variant", Variant.Outlined);
                item.AddComponentParameter(10, "Adornment", Adornment.End);
                item.AddComponentParameter(11, "AdornmentIcon", _searchIcon);
                item.AddComponentParameter(12, "AdornmentColor", Color.Primary);
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildDataGrid(RenderTreeBuilder builder)
    {
        // SortMode None stops the grid from re-sorting, so the order from FetchTableData is kept.
        // Virtualization keeps rendering manageable within the fixed 700px height.
        builder.OpenComponent<MudDataGrid<CaseFinanceDetailItemDto>>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "Items", Elements);
        builder.AddComponentParameter(3, "SortMode", SortMode.None);
        builder.AddComponentParameter(4, "Hover", true);
        builder.AddComponentParameter(5, "Bordered", true);
        builder.AddComponentParameter(6, "FixedHeader", true);
        builder.AddComponentParameter(7, "FixedFooter", true);
        builder.AddComponentParameter(8, "ReadOnly", true);
        builder.AddComponentParameter(9, "Filterable", false);
        builder.AddComponentParameter(10, "ShowColumnOptions", false);
        builder.AddComponentParameter(11, "HorizontalScrollbar", true);
        builder.AddComponentParameter(12, "Virtualize", true);
        builder.AddComponentParameter(13, "RowsPerPage", 1000);
        builder.AddComponentParameter(14, "Height", "700px");
        builder.AddComponentParameter(15, "Elevation", 0);
        builder.AddComponentParameter(16, "Style", "border-color:#8c8c8c;");
        builder.AddComponentParameter(17, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers 0 to 12 are distinct because each helper wraps its column in its own
    /// region. The Profile column's footer carries the "Total" label for the sums in the amount
    /// footers.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        AddTextColumn(builder, 0, x => x.State);
        AddTextColumn(builder, 1, x => x.Network);
        AddTextColumn(builder, 2, x => x.MeterType, "Meter Type");
        AddTextColumn(builder, 3, x => x.ProfileType, "Profile", TotalLabelFooter);

        AddAmountColumn(builder, 4, x => x.TniVolumeMwh, "Tni (MWh)", _mainSectionStyleFunc);
        AddAmountColumn(builder, 5, x => x.RrnVolumeMwh, "RRN (MWh)", _mainSectionStyleFunc);
        AddAmountColumn(builder, 6, x => x.SwapAmount, "Amount", _mainSectionStyleFunc);

        AddAmountColumn(builder, 7, x => x.RevTniVolumeMwh, "Rev Tni (MWh)", _revSectionStyleFunc, !_revisionData);
        AddAmountColumn(builder, 8, x => x.RevRrnVolumeMwh, "Rev RRN (MWh)", _revSectionStyleFunc, !_revisionData);
        AddAmountColumn(builder, 9, x => x.RevAmountMwh, "Rev Amount", _revSectionStyleFunc, !_revisionData);

        AddAmountColumn(builder, 10, x => x.TotalTniVolumeMwh, "Total Tni(MWh)", _diffSectionStyleFunc, !_revisionData);
        AddAmountColumn(builder, 11, x => x.TotalRrnVolume, "Total RRN (MWh)", _diffSectionStyleFunc, !_revisionData);
        AddAmountColumn(builder, 12, x => x.Total, "Total Amount", _diffSectionStyleFunc, !_revisionData);
    }

    /// <summary>
    /// When title is null, no Title parameter is passed and the column keeps its own default
    /// heading. Every text column uses the invoice-detail style.
    /// </summary>
    private void AddTextColumn(RenderTreeBuilder builder, int sequence,
        Expression<Func<CaseFinanceDetailItemDto, string>> property, string? title = null,
        RenderFragment<FooterContext<CaseFinanceDetailItemDto>>? footerTemplate = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<CaseFinanceDetailItemDto, string>>(0);
        builder.AddComponentParameter(1, "Property", property);
        if (title != null)
        {
            builder.AddComponentParameter(2, "Title", title);
        }
        builder.AddComponentParameter(3, "CellStyleFunc", _invoiceDetailsSectionStyleFunc);
        if (footerTemplate != null)
        {
            builder.AddComponentParameter(4, "FooterTemplate", footerTemplate);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// When hidden is null, no Hidden parameter is passed. Cells are formatted with N3, while the
    /// footer uses two decimals.
    /// </summary>
    private void AddAmountColumn(RenderTreeBuilder builder, int sequence,
        Expression<Func<CaseFinanceDetailItemDto, decimal>> property, string title,
        Func<CaseFinanceDetailItemDto, string> cellStyleFunc, bool? hidden = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<CaseFinanceDetailItemDto, decimal>>(0);
        builder.AddComponentParameter(1, "Property", property);
        if (hidden.HasValue)
        {
            builder.AddComponentParameter(2, "Hidden", hidden.Value);
        }
        builder.AddComponentParameter(3, "Format", "N3");
        builder.AddComponentParameter(4, "Title", title);
        builder.AddComponentParameter(5, "CellStyleFunc", cellStyleFunc);
        builder.AddComponentParameter(6, "Sortable", (bool?)false);
        // The expression is compiled each time the columns are built, giving SumFooter a delegate
        // it can run over the grid items.
        builder.AddComponentParameter(7, "FooterTemplate", SumFooter(property.Compile()));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Ignores the footer context and always renders the fixed word "Total".
    /// </summary>
    private RenderFragment<FooterContext<CaseFinanceDetailItemDto>> TotalLabelFooter => _ => footer =>
    {
        footer.OpenComponent<MudField>(0);
        footer.AddComponentParameter(1, "ChildContent", (RenderFragment)(field => field.AddContent(0, "Total")));
        footer.CloseComponent();
    };

    /// <summary>
    /// For example, rows 1000.5 and 2.25 plus a third row of 5 flagged ExcludeSum give a footer of
    /// "1,002.75".
    /// </summary>
    private RenderFragment<FooterContext<CaseFinanceDetailItemDto>> SumFooter(Func<CaseFinanceDetailItemDto, decimal> selector) => context => footer =>
    {
        footer.OpenComponent<MudField>(0);
        footer.AddComponentParameter(1, "Style", "text-align:right");
        footer.AddComponentParameter(2, "ChildContent", (RenderFragment)(field =>
            field.AddContent(0, context.Items.Where(x => !x.ExcludeSum).Sum(selector).ToString("#,##0.00"))));
        footer.CloseComponent();
    };
}
