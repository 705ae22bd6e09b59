/*
 * A Blazor page, with its markup built in C#, that shows billed dollars against Taldaza or MDP
 * values for one distributor and hosts three more reconciliation tabs. On initialisation it
 * creates an org-specific service and calls LoadDataAsync. That call fetches the distributor list
 * once, picks the first code, queries a dated time series and turns it into two scatter traces.
 * The render methods read the shared fields on each render: the loading flag, the selected
 * distributor and period, the chart data and the error text. Changing a select only stores the
 * value, and the Filter button reloads the chart.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Taldaza.FrontEnd.Pages;

/// <summary>
/// These routes let a link open a given tab and, on the last three, carry an invoice number, a
/// comma-separated invoice list or an Nmi. For example,
/// /Org/X/Taldaza/Reconciliation/Details/Nmi/123 sets TabName to Details and Nmi to 123, and both
/// reach DetailsTab through BuildDetailsTab.
/// </summary>
[Route("/Org/{OrgCode}/Taldaza/Reconciliation")]
[Route("/Org/{OrgCode}/Taldaza/Reconciliation/{TabName}")]
[Route("/Org/{OrgCode}/Taldaza/Reconciliation/{TabName}/Invoice/{InvoiceNumber}")]
[Route("/Org/{OrgCode}/Taldaza/Reconciliation/{TabName}/Invoices/{InvoiceNumbersCommaSeperated}")]
[Route("/Org/{OrgCode}/Taldaza/Reconciliation/{TabName}/Nmi/{Nmi}")]
public class ReconciliationPage : ComponentBase
{
    /// <summary>
    /// SVG markup passed to the Filter button as its StartIcon.
    /// </summary>
    private const string FilterIcon = "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.27,8.2,10,13,10,13v6c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-6c0,0,3.72-4.8,5.74-7.39 C20.25,4.95,19.78,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>";

    /// <summary>
    /// Used only in OnInitializedAsync, to build the service for OrgCode.
    /// </summary>
    [Inject]
    ITaldazaServiceFactory serviceFactory { get; set; }

    [Parameter]
    public string OrgCode { get; set; } = string.Empty;

    /// <summary>
    /// Passed to the tab set as ActiveId. It is null on the base route, which carries no tab
    /// segment.
    /// </summary>
    [Parameter]
    public string TabName { get; set; }

    [Parameter]
    public string InvoiceNumber { get; set; }

    [Parameter]
    public string InvoiceNumbersCommaSeperated { get; set; }

    [Parameter]
    public string Nmi { get; set; }

    /// <summary>
    /// Shown by BuildHeader and set either by a failed load or by a child tab's OnError. The latest
    /// value replaces the earlier one.
    /// </summary>
    private string _pageLoadError = string.Empty;
    /// <summary>
    /// Base URL given to the tab set as TabPageUrl, rebuilt whenever parameters are set.
    /// </summary>
    private string _tabPageUrl = string.Empty;
    /// <summary>
    /// Loaded only while empty, so later filters reuse it. The same list instance goes to all three
    /// child tabs.
    /// </summary>
    private List<DistributorItemDto> _distributors = [];
    /// <summary>
    /// Set to null at the start of each load and replaced by two traces when the query succeeds.
    /// </summary>
    private List<ITrace> _chartData = [];
    /// <summary>
    /// Distributor code bound to the Participant select. While it is empty, LoadDataAsync stops
    /// before querying.
    /// </summary>
    private string _selectedDistributor = string.Empty;
    private static string _colorValueBlue = "#0000FF";
    private static string _colorValueRed = "#FF0000";
    /// <summary>
    /// Plotly assigns colours by trace order, so the first series, Taldaza or MDP, is blue and Billed
    /// is red.
    /// </summary>
    private List<object> _colorWay = [_colorValueBlue, _colorValueRed];
    private ITaldazaService _taldazaService;
    private List<string> _taldazaInvoiceNumbers = [];
    /// <summary>
    /// Values 0, 1 and 2 come from the Period select and map to 3, 6 and 12 months in
    /// GetPeriodStartDate.
    /// </summary>
    private int _selectedPeriod;
    /// <summary>
    /// While true, BuildMainTab shows an indeterminate progress bar above the filter bar.
    /// </summary>
    private bool _isLoading;

    protected override async Task OnInitializedAsync()
    {
        // This must run before LoadDataAsync, which reads both Distributor and
        // ReconciliationResult from this service.
        _taldazaService = serviceFactory.CreateService(OrgCode);

        // Awaited, so the first chart load finishes as part of initialisation.
        await LoadDataAsync();

        await base.OnInitializedAsync();
    }

    protected override void OnParametersSet()
    {
        _tabPageUrl = $"/Org/{OrgCode}/Taldaza/Reconciliation";

        if (!string.IsNullOrEmpty(InvoiceNumbersCommaSeperated))
        {
            // For example, "A1,B2" becomes ["A1","B2"]. Split keeps empty entries, so "A1,,"
            // yields three items.
            _taldazaInvoiceNumbers = [.. InvoiceNumbersCommaSeperated.Split(',')];
        }

        base.OnParametersSet();
    }

    private DateTime GetPeriodStartDate(int period)
    {
        // Any value other than 1 or 2 falls through to the three-month default, including the
        // initial 0.
        if (period == 1)
        {
            return DateTime.Now.AddMonths(-6);
        }
        else if (period == 2)
        {
            return DateTime.Now.AddMonths(-12);
        }

        return DateTime.Now.AddMonths(-3);
    }

    private bool IsMdpParticipant(string code)
    {
        // With no distributors loaded there is nothing to look up, so the title and series name
        // fall back to Taldaza.
        if (_distributors.Count == 0)
        {
            return false;
        }

        var distributor = _distributors.FirstOrDefault(d => d.DistributorCode == code);
        
        // A distributor whose Type is MeterDataProvider is labelled MDP in the chart title and the
        // first series name. Any other value, or a code not in the list, falls back to Taldaza.
        return distributor != null && distributor.Type == eTaldazaParticipantType.MeterDataProvider;
    }

    private async Task LoadDataAsync()
    {
        // Clearing the data first means the chart receives null until the new traces are built.
        _chartData = null;
        _isLoading = true;

        try
        {
            if (_distributors.Count == 0)
            {
                // Queried with an empty DistributorQueryDto. Only Items is kept, and its first
                // entry becomes the default selection.
                _distributors = (await _taldazaService.Distributor.ListAsync(new DistributorQueryDto())).Items;

                if (_distributors.Count > 0)
                {
                    _selectedDistributor = _distributors[0].DistributorCode;
                }
            }

            // With no distributor there is no query to run, so the chart stays null.
            if (string.IsNullOrEmpty(_selectedDistributor))
            {
                return;
            }

            // For example, with _selectedPeriod at 2 the range runs from twelve months before now
            // to now.
            var query = new ReconciliationTimeSeriesQueryDto
            {
                Distributor = _selectedDistributor,
                FromDate = GetPeriodStartDate(_selectedPeriod),
                ToDate = DateTime.Now
            };

            var data = await _taldazaService.ReconciliationResult.ListTimeSeriesAsync(query);

            // The same boxed date list is shared as X by both series, so the billed and Taldaza
            // points line up on one axis.
            List<object> x = data.Select(t => t.Date).Cast<object>().ToList();

            _chartData =
            [
                new Scatter
                {
                    // Y values are boxed to object to match the trace lists. The hover template
                    // shows a value such as 1234.5 as $1,234.50, followed by the date.
                    X = x,
                    Y = data.Select(x => (object)x.TaldazaValue).ToList(),
                    Name = IsMdpParticipant(_selectedDistributor) ? "MDP" : "Taldaza",
                    HoverTemplate = "$%{y:,.2f}<br>%{x}"
                },
                new Scatter
                {
                    X = x,
                    Y = data.Select(x => (object)x.BilledValue).ToList(),
                    Name = "Billed",
                    HoverTemplate = "$%{y:,.2f}<br>%{x}"
                }
            ];
        }
        catch (Exception ex)
        {
            // The error goes into the header, and the chart keeps the null set at the start of the
            // load.
            _pageLoadError = ex.GetExceptionMessage();
        }

        _isLoading = false;
    }

    private async Task OnFilterClicked()
    {
        // The selects only store their values, so the chart reloads here. The distributor list is
        // not fetched again because it is no longer empty.
        await LoadDataAsync();
    }

    private void OnError(string message)
    {
        _pageLoadError = message;
    }

    private string GetChartTitle()
    {
        if (IsMdpParticipant(_selectedDistributor))
        {
            return "Billed vs MDP";
        }

        return "Billed vs Taldaza";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Header and body are passed as delegates, so each render reads the current error, loading
        // state and chart data.
        builder.OpenComponent<AlsalioPage>(0);
        builder.AddComponentParameter(1, "Title", "Reconciliation");
        builder.AddComponentParameter(2, "MinHeight", "90vh");
        builder.AddAttribute(3, "HeaderContent", (RenderFragment)BuildHeader);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildTabSet);
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioErrorMessage>(0);
        builder.AddComponentParameter(1, "Message", _pageLoadError);
        builder.AddComponentParameter(2, "Visible", !string.IsNullOrWhiteSpace(_pageLoadError));
        builder.CloseComponent();
    }

    private void BuildTabSet(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioTabSet>(0);
        builder.AddComponentParameter(1, "ActiveId", TabName);
        // These ids also become the tab titles through AddTab.
        builder.AddComponentParameter(2, "IdList", new string[] { "Main", "Summary", "Details", "UnReconciled" });
        builder.AddComponentParameter(3, "TabPageUrl", _tabPageUrl);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(tabs =>
        {
            // Sequence bases step by 10 because AddTab uses sequence through sequence+3. For
            // example, the Summary tab takes 10 to 13 and does not overlap Main's 0 to 3.
            AddTab(tabs, 0, "Main", BuildMainTab);
            AddTab(tabs, 10, "Summary", BuildSummaryTab);
            AddTab(tabs, 20, "Details", BuildDetailsTab);
            AddTab(tabs, 30, "UnReconciled", BuildUnReconciledTab);
        }));
        builder.CloseComponent();
    }

    private static void AddTab(RenderTreeBuilder builder, int sequence, string id, RenderFragment content)
    {
        // Id and Title both receive id, so a tab's label matches its route segment.
        builder.OpenComponent<AlsalioTab>(sequence);
        builder.AddComponentParameter(sequence + 1, "Id", id);
        builder.AddComponentParameter(sequence + 2, "Title", id);
        builder.AddAttribute(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }

    private void BuildMainTab(RenderTreeBuilder builder)
    {
        if (_isLoading)
        {
            // The progress bar takes sequences 0 to 3 only while loading. The grid and chart keep
            // fixed numbers from 4, so the diff matches them whether or not the bar is present.
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Color", Color.Primary);
            builder.AddComponentParameter(2, "Indeterminate", true);
            builder.AddComponentParameter(3, "Class", "px-1");
            builder.CloseComponent();
        }

        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Class", "px-1");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildFilterBar);
        builder.CloseComponent();

        builder.OpenComponent<AlsalioBarChart>(7);
        builder.AddComponentParameter(8, "MinHeight", "400px");
        // The two scatter traces go into the chart together with this stack mode and the colour
        // list.
        builder.AddComponentParameter(9, "BarMode", Plotly.Blazor.LayoutLib.BarModeEnum.Stack);
        builder.AddComponentParameter(10, "DownloadImageFileName", "TaldazaVsBilled");
        builder.AddComponentParameter(11, "ShowToolBar", true);
        builder.AddComponentParameter(12, "YTitle", "Dollars Billed");
        builder.AddComponentParameter(13, "EnableDataDownload", false);
        builder.AddComponentParameter(14, "Title", GetChartTitle());
        // Null while loading or after a failure, otherwise the Taldaza or MDP trace followed by
        // the Billed trace.
        builder.AddComponentParameter(15, "Data", _chartData);
        builder.AddComponentParameter(16, "ColorWay", _colorWay);
        builder.CloseComponent();
    }

    private void BuildFilterBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 5);
        builder.AddComponentParameter(2, "sm", 3);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildDistributorSelect);
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(4);
        builder.AddComponentParameter(5, "xs", 5);
        builder.AddComponentParameter(6, "sm", 3);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildPeriodSelect);
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(8);
        builder.AddComponentParameter(9, "xs", 2);
        builder.AddComponentParameter(10, "sm", 2);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildFilterButton);
        builder.CloseComponent();
    }

    private void BuildDistributorSelect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<string>>(0);
        builder.AddComponentParameter(1, "Label", "Participant");
        builder.AddComponentParameter(2, "AnchorOrigin", Origin.BottomCenter);
        builder.AddComponentParameter(3, "Variant", Variant.Text);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Margin", Margin.Dense);
        builder.AddComponentParameter(6, "FullWidth", false);
        builder.AddComponentParameter(7, "Value", _selectedDistributor);
        // This only updates the field. The chart changes after the Filter button triggers
        // LoadDataAsync.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _selectedDistributor = value));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var distributor in _distributors)
            {
                // Each distributor code serves as both the stored value and the visible label.
                AddSelectItem(items, distributor.DistributorCode, distributor.DistributorCode);
            }
        }));
        builder.CloseComponent();
    }

    private void BuildPeriodSelect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<int>>(0);
        builder.AddComponentParameter(1, "Label", "Period");
        builder.AddComponentParameter(2, "AnchorOrigin", Origin.BottomCenter);
        builder.AddComponentParameter(3, "Variant", Variant.Text);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Margin", Margin.Dense);
        builder.AddComponentParameter(6, "FullWidth", false);
        builder.AddComponentParameter(7, "Value", _selectedPeriod);
        // The stored int feeds GetPeriodStartDate on the next load.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _selectedPeriod = value));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
        {
            AddSelectItem(items, 0, "Last 3 months");
            AddSelectItem(items, 1, "Last 6 months");
            AddSelectItem(items, 2, "Last 12 months");
        }));
        builder.CloseComponent();
    }

    private static void AddSelectItem<T>(RenderTreeBuilder builder, T value, string text)
    {
        // Each item is built inside its own fragment, so its sequence numbers start at 0 without
        // clashing with its siblings.
        builder.OpenComponent<MudSelectItem<T>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    private void BuildFilterButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Size", Size.Medium);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Class", "mr-2");
        builder.AddComponentParameter(4, "StartIcon", FilterIcon);
        builder.AddComponentParameter(5, "Color", Color.Primary);
        // Clicking calls OnFilterClicked, which reloads the chart with the current distributor and
        // period.
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFilterClicked));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Filter")));
        builder.CloseComponent();
    }

    private void BuildSummaryTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SummaryTab>(0);
        // The child tab gets the page's distributor list and org code. Errors it reports come back
        // through OnError and appear in the page header.
        builder.AddComponentParameter(1, "Distributors", _distributors);
        builder.AddComponentParameter(2, "OrgCode", OrgCode);
        builder.AddComponentParameter(3, "OnError", EventCallback.Factory.Create<string>(this, OnError));
        builder.CloseComponent();
    }

    private void BuildDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DetailsTab>(0);
        builder.AddComponentParameter(1, "Distributors", _distributors);
        builder.AddComponentParameter(2, "OrgCode", OrgCode);
        builder.AddComponentParameter(3, "OnError", EventCallback.Factory.Create<string>(this, OnError));
        // Route values are passed straight through, so a link such as an Invoice, Invoices or Nmi
        // route reaches this tab unchanged.
        builder.AddComponentParameter(4, "InvoiceNumber", InvoiceNumber);
        builder.AddComponentParameter(5, "Nmi", Nmi);
        builder.AddComponentParameter(6, "InvoiceNumbersCommaSeperated", InvoiceNumbersCommaSeperated);
        builder.CloseComponent();
    }

    private void BuildUnReconciledTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<UnReconciledTab>(0);
        // It gets the same inputs as SummaryTab, and its errors also go to the page header.
        builder.AddComponentParameter(1, "Distributors", _distributors);
        builder.AddComponentParameter(2, "OrgCode", OrgCode);
        builder.AddComponentParameter(3, "OnError", EventCallback.Factory.Create<string>(this, OnError));
        builder.CloseComponent();
    }
}
