/*
 * Shows a read-only, searchable grid of one participant's financial rows for a settlement case,
 * with colour-coded column sections and a sum in each amount column's footer. On every parameter
 * set it gets the settlement service, loads the rows into _serverData, and FetchTableData then
 * sorts and filters them into Elements, which the hand-built render tree binds to a MudDataGrid.
 * The search field sends its committed text back into FetchTableData. Load failures and invalid
 * case parameters are reported through error snackbars.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Settlements.FrontEnd.Helpers;
using BraroLio.Settlements.FrontEnd.SharedModel;


namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseFinancialDataGrid : ComponentBase
{
    /// <summary>
    /// CSS class that places the error snackbars; it is passed with every ShowSnackBarError call
    /// here.
    /// </summary>
    private const string _snackBarLocation = "mud-snackbar-location-top-center";
    private const string _searchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

    /// <summary>
    /// This is the view the grid renders. It starts empty, so the first render shows no rows, and
    /// it is replaced by each FetchTableData call.
    /// </summary>
    private IEnumerable<CaseFinanceDetailItemDto> Elements = new List<CaseFinanceDetailItemDto>();

    [Inject]
    private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;

    /// <summary>
    /// Unfiltered rows as returned by the server. They are replaced on each valid parameter set,
    /// and FetchTableData reads them but never changes them.
    /// </summary>
    private List<CaseFinanceDetailItemDto> _serverData = [];
    /// <summary>
    /// Last search text. It is kept so a reload reapplies the same filter and so the text field
    /// shows it again on re-render.
    /// </summary>
    private string _search = string.Empty;   
    /// <summary>
    /// Each section has a plain colour and a darker one for summary rows, chosen per row by the
    /// style funcs below.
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
    /// Set by ShowTotalChanged, which also refreshes the view.
    /// </summary>
    private bool _showTotals;
    /// <summary>
    /// Revision and total columns get Hidden = !_revisionData, so they show only while this is
    /// true.
    /// </summary>
    private bool _revisionData = true;

    [Inject] 
    private ISnackbar _snackbar {  get; set; }

    [Parameter]
    [EditorRequired]
    public string ParticipantCode { get; set; }
    [Parameter]
    [EditorRequired]
    public int SettlementCase { get; set; }

    private ISettlementService SettlementService { get; set; }

    /// <summary>
    /// Runs before any data is loaded, so with _serverData still empty this just sets Elements to
    /// an empty sequence.
    /// </summary>
    protected override void OnInitialized()
    {
        FetchTableData(_search);
    }

    /// <summary>
    /// Runs on every parameter change, so a new ParticipantCode or SettlementCase reloads the data.
    /// The service must be fetched first because GetServerData calls it.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        SettlementService = await SettlementClient.GetSettlementService();
        await base.OnInitializedAsync();
        // Only a positive case with a non-empty code is loaded. Otherwise the old _serverData and
        // Elements stay in place and only the snackbar appears.
        if(SettlementCase > 0 &&
            !String.IsNullOrEmpty(ParticipantCode))
        {
            _serverData = await GetServerData();
            // Reapplies the current search text so the filter survives a reload.
            FetchTableData(_search);
        }
        else
        {
            _snackbar.ShowSnackBarError("Invalid settlement case details", _snackBarLocation);
        }
    }

    /// <summary>
    /// Text columns pass no alignment, so they keep the grid default. The three numeric sections
    /// below right-align their cells.
    /// </summary>
    private Func<CaseFinanceDetailItemDto, string> _invoiceDetailsSectionStyleFunc => x =>
    {
        return GetCellStyle(x.IsSummary ? _invoiceDetailSummaryColor : _invoiceDetailColor, x.IsSummary);
    };

    private Func<CaseFinanceDetailItemDto, string> _mainSectionStyleFunc => x =>
    {
        return GetCellStyle(x.IsSummary ? _mainSummaryColor : _mainColor, x.IsSummary, "text-align: right;");
    };

    private Func<CaseFinanceDetailItemDto, string> _revSectionStyleFunc => x =>
    {
        return GetCellStyle(x.IsSummary ? _revSummaryColor : _revColor, x.IsSummary, "text-align: right;");
    };

    private Func<CaseFinanceDetailItemDto, string> _diffSectionStyleFunc => x =>
    {
        return GetCellStyle(x.IsSummary ? _diffSummaryColor : _diffColor, x.IsSummary, "text-align: right;");
    };

    /// <summary>
    /// isSummary is true for summary rows. It makes the cell bold, and the caller's alignment is
    /// appended before the weight.
    /// </summary>
    private string GetCellStyle(string color, bool isSummary = false, string? alignment = null)
    {
        // Example: GetCellStyle(_mainSummaryColor, true, "text-align: right;") gives
        // "background-color:#cce2ff;border-color:#8c8c8c;max-width:250px;text-align:
        // right;font-weight:bold;".
        var fontWeightBold = isSummary ? "font-weight:bold;" : string.Empty;
        return $"background-color:{color};border-color:#8c8c8c;max-width:250px;{alignment}{fontWeightBold}";
    }
       
    /// <summary>
    /// Stores the toggle and then rebuilds the view with the current search.
    /// </summary>
    private void ShowTotalChanged(bool state)
    {
        _showTotals = state;
        FetchTableData(_search);
    }
    
    private void FetchTableData(string search)
    {
        // Saved first so the text field re-renders with the value the user committed.
        _search = search;
        
        // Sorts by the five grouping keys so that rows with equal RowIndex keep this grouping
        // order after the final sort.
        IEnumerable<CaseFinanceDetailItemDto> data = _serverData
            .OrderBy(x => x.State)
            .ThenBy(x => x.Network)
            .ThenBy(x => x.MeterType)
            .ThenBy(x => x.ProfileType)
            .ThenBy(x => x.AccountCode);

        // Case-insensitive substring match on any of the five keys. Example: "Vic" becomes "vic"
        // and matches a State or Network containing "VIC". Only AccountCode is null-checked, so
        // the other four keys must be non-null or ToLower throws.
        if (!string.IsNullOrEmpty(search))
        {
            search = search.ToLower();
            data = data
                .Where(x => x.State.ToLower().Contains(search)
                            || x.Network.ToLower().Contains(search)
                            || x.MeterType.ToLower().Contains(search)
                            || x.ProfileType.ToLower().Contains(search)
                            || (x.AccountCode != null && x.AccountCode.ToLower().Contains(search)));
        }

        // OrderBy is a stable sort, so RowIndex decides the display order and ties keep the key
        // order above. The query is deferred and runs whenever the grid enumerates Elements.
        Elements = data.OrderBy(x => x.RowIndex);
        // Requests a re-render so the grid picks up the new Elements.
        StateHasChanged();
    }

    /// <summary>
    /// Example: currentRow 5 with suffix 0.1 gives 5.1, or 6.1 when isLastRow is true.
    /// </summary>
    private decimal GetCalculatedIndex(bool isLastRow, int currentRow, decimal suffix)
    {
        if (isLastRow == false)
            return currentRow + suffix;

        return currentRow + 1 + suffix;
    }

    /// <summary>
    /// Adds the row's six amounts into the caller's array in place and returns that same array. The
    /// array needs at least six slots.
    /// </summary>
    private decimal[] CalculateRunningTotal(CaseFinanceDetailItemDto e, decimal[] values)
    {
        values[0] = values[0] + e.TniVolumeMwh;
        values[1] = values[1] + e.RrnVolumeMwh;
        values[2] = values[2] + e.SwapAmount;
        values[3] = values[3] + e.RevTniVolumeMwh;
        values[4] = values[4] + e.RevRrnVolumeMwh;
        values[5] = values[5] + e.RevAmountMwh;
        return values;
    }

    /// <summary>
    /// Returns true when the grouping key up to and including col differs between e and eplus.
    /// Example: for "Network", rows NSW/A and NSW/B give true, while two NSW/A rows give false. Any
    /// other col value returns false.
    /// </summary>
    private bool CalculateSummary(CaseFinanceDetailItemDto e, CaseFinanceDetailItemDto eplus, string col)
    {
        switch (col)
        {
            case "State":
                if (e.State != eplus.State)
                    return true;

                break;
            case "Network":
                if ((e.State + e.Network) != (eplus.State + eplus.Network))
                    return true;

                break;
            case "MeterType":
                if ((e.State + e.Network + e.MeterType) != (eplus.State + eplus.Network + eplus.MeterType))
                    return true;

                break;
            case "ProfileType":
                if ((e.State + e.Network + e.MeterType + e.ProfileType) != (eplus.State + eplus.Network + eplus.MeterType + eplus.ProfileType))
                    return true;
                break;
            case "AccountCode":
                if ((e.State + e.Network + e.MeterType + e.ProfileType + e.AccountCode) != (eplus.State + eplus.Network + eplus.MeterType + eplus.ProfileType + eplus.AccountCode))
                    return true;

                break;
            default:
                return false;
        }
        return false;
    }

    /// <summary>
    /// Any exception is swallowed. A snackbar is shown and an empty list is returned, so the grid
    /// then shows no rows.
    /// </summary>
    public async Task<List<CaseFinanceDetailItemDto>> GetServerData()
    {
        try
        {
            return await SettlementService.GetCaseFinanceData(ParticipantCode, SettlementCase);
        }
        catch (Exception)
        {
            _snackbar.ShowSnackBarError("Failed to load data from the server", _snackBarLocation);
        }        
        return [];
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor can diff renders; each nested fragment
    /// and region starts its own numbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Elevation", 0);
        builder.AddAttribute(2, "Class", "pa-0 ma-0");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudPaper>(4);
            paper.AddAttribute(5, "Elevation", 0);
            paper.AddAttribute(6, "Class", "pa-0 ma-0 mt-1");
            paper.AddAttribute(7, "ChildContent", (RenderFragment)(searchPaper =>
            {
                searchPaper.OpenComponent<MudGrid>(8);
                searchPaper.AddAttribute(9, "Class", "row ps-0");
                searchPaper.AddAttribute(10, "Style", "width:700px");
                searchPaper.AddAttribute(11, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(12);
                    grid.AddAttribute(13, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudTextField<string>>(14);
                        item.AddAttribute(15, "Class", "pa-1 pb-2");
                        item.AddAttribute(16, "Style", "width:300px;");
                        item.AddAttribute(17, "Value", _search);
                        item.AddAttribute(18, "Label", "Search");
                        item.AddAttribute(19, "Margin", Margin.Dense);
                        // With Immediate false, the callback fires when the field commits its
                        // value rather than on each keystroke. It re-runs the filter with the new
                        // text.
                        item.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, x => FetchTableData(x)));
                        item.AddAttribute(21, "Immediate", false);
                        item.AddAttribute(22, "IconSize", Size.Small);
                        item.AddAttribute(23, "Variant", Variant.Outlined);
                        item.AddAttribute(24, "Adornment", Adornment.End);
                        item.AddAttribute(25, "AdornmentIcon", _searchIcon);
                        item.AddAttribute(26, "AdornmentColor", Color.Primary);
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                searchPaper.CloseComponent();
            }));
            paper.CloseComponent();

            // SortMode None keeps the order produced by FetchTableData. Virtualize works together
            // with the fixed 700px Height.
            paper.OpenComponent<MudDataGrid<CaseFinanceDetailItemDto>>(27);
            paper.AddAttribute(28, "Dense", true);
            paper.AddAttribute(29, "Items", Elements);
            paper.AddAttribute(30, "SortMode", SortMode.None);
            paper.AddAttribute(31, "Hover", true);
            paper.AddAttribute(32, "Bordered", true);
            paper.AddAttribute(33, "FixedHeader", true);
            paper.AddAttribute(34, "FixedFooter", true);
            paper.AddAttribute(35, "Virtualize", true);
            paper.AddAttribute(36, "Filterable", false);
            paper.AddAttribute(37, "Groupable", false);
            paper.AddAttribute(38, "HorizontalScrollbar", true);
            paper.AddAttribute(39, "ReadOnly", true);
            paper.AddAttribute(40, "RowsPerPage", 1000);
            paper.AddAttribute(41, "Height", "700px");
            paper.AddAttribute(42, "Elevation", 0);
            paper.AddAttribute(43, "Culture", CurrencyHelper.Culture);
            // Columns are added through BuildColumns so each one can be set up by the two helpers
            // below.
            paper.AddAttribute(45, "Columns", (RenderFragment)BuildColumns);
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The sequence passed to each helper becomes that column's region number. The revision and
    /// total groups follow _revisionData.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder columns)
    {
        AddTextColumn(columns, 0, x => x.State);
        AddTextColumn(columns, 1, x => x.Network);
        AddTextColumn(columns, 2, x => x.MeterType, "Meter Type");
        // Only the Profile column shows the "Total" footer label, next to the amount sums.
        AddTextColumn(columns, 3, x => x.ProfileType, "Profile", true);

        AddAmountColumn(columns, 4, x => x.TniVolumeMwh, "Volume (MWh)", _mainSectionStyleFunc);
        AddAmountColumn(columns, 5, x => x.ExtGst, "Ex.GST", _mainSectionStyleFunc);
        AddAmountColumn(columns, 6, x => x.Gst, "GST", _mainSectionStyleFunc);
        AddAmountColumn(columns, 7, x => x.IncGst, "In.GST ", _mainSectionStyleFunc);

        AddAmountColumn(columns, 8, x => x.RevTniVolumeMwh, "Rev Volume (MWh)", _revSectionStyleFunc, !_revisionData);
        AddAmountColumn(columns, 9, x => x.RevExtGst, "Rev Ex.GST", _revSectionStyleFunc, !_revisionData);
        AddAmountColumn(columns, 10, x => x.RevIncGst, "Rev In.GST", _revSectionStyleFunc, !_revisionData);

        AddAmountColumn(columns, 11, x => x.TotalTniVolumeMwh, "Total Volumne(MWh)", _diffSectionStyleFunc, !_revisionData);
        AddAmountColumn(columns, 12, x => x.TotalExtGst, "Total Ex.Gst", _diffSectionStyleFunc, !_revisionData);
        AddAmountColumn(columns, 13, x => x.TotalGst, "Total Gst", _diffSectionStyleFunc, !_revisionData);
        AddAmountColumn(columns, 14, x => x.TotalIncGst, "Total In.Gst", _diffSectionStyleFunc, !_revisionData);
    }

    private void AddTextColumn(RenderTreeBuilder builder, int sequence, Expression<Func<CaseFinanceDetailItemDto, string>> property, string? title = null, bool showTotalLabel = false)
    {
        // The region gives the column its own sequence space, so every call can reuse the numbers
        // 0 to 4.
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<CaseFinanceDetailItemDto, string>>(0);
        builder.AddAttribute(1, "Property", property);
        if (title != null)
            builder.AddAttribute(2, "Title", title);
        builder.AddAttribute(3, "CellStyleFunc", _invoiceDetailsSectionStyleFunc);
        if (showTotalLabel)
        {
            builder.AddAttribute(4, "FooterTemplate", (RenderFragment<FooterContext<CaseFinanceDetailItemDto>>)(context => footer =>
            {
                footer.OpenComponent<MudField>(0);
                footer.AddAttribute(1, "ChildContent", (RenderFragment)(field => field.AddContent(2, "Total")));
                footer.CloseComponent();
            }));
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void AddAmountColumn(RenderTreeBuilder builder, int sequence, Expression<Func<CaseFinanceDetailItemDto, decimal>> property, string title, Func<CaseFinanceDetailItemDto, string> cellStyleFunc, bool? hidden = null)
    {
        // Compiled once per column build and captured by the footer template for summing.
        var selector = property.Compile();

        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<CaseFinanceDetailItemDto, decimal>>(0);
        builder.AddAttribute(1, "Property", property);
        // Hidden is set only when given, so columns 4 to 7 keep the grid default.
        if (hidden.HasValue)
            builder.AddAttribute(2, "Hidden", hidden.Value);
        // Cells show three decimals, but the footer shows two. Example: 1234.5678 shows as
        // 1,234.568 in a cell and as 1,234.57 in the footer, with comma grouping and point
        // decimals.
        builder.AddAttribute(3, "Format", "N3");
        builder.AddAttribute(4, "Title", title);
        builder.AddAttribute(5, "CellStyleFunc", cellStyleFunc);
        builder.AddAttribute(6, "Sortable", (bool?)false);
        builder.AddAttribute(7, "FooterTemplate", (RenderFragment<FooterContext<CaseFinanceDetailItemDto>>)(context => footer =>
        {
            footer.OpenComponent<MudField>(0);
            footer.AddAttribute(1, "Style", "text-align:right");
            footer.AddAttribute(2, "ChildContent", (RenderFragment)(field =>
                field.AddContent(3, context.Items.Where(x => !x.ExcludeSum).Sum(selector).ToString("#,##0.00"))));
            footer.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
