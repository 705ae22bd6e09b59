using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plotly.Blazor.LayoutLib.GridLib;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;

/// <summary>
/// A data view of one account (the configuration's; AccountPath is its place in the account tree):
/// runs the view's queries through the data services and draws their
/// results as one chart, with a toolbar to change the time range, compare, view the data and,
/// for admins, edit the queries.
/// </summary>
public class AlsalioDataServiceControl : ComponentBase
{
    [Inject] private IStaticDataService StaticDataService { get; set; } = default!;
    [Inject] private IRemoteDataService RemoteDataService { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// The tenant's client configuration (colour palette); defaults when none cascades.
    /// </summary>
    [CascadingParameter] public ClientConfig? ClientConfig { get; set; }

    [Parameter] public string AccountPath { get; set; } = string.Empty;
    [Parameter] public bool IsAdmin { get; set; }
    [Parameter] public bool IsOrgAdmin { get; set; }
    [Parameter] public DataViewConfiguration Config { get; set; } = new();
    [Parameter] public string Height { get; set; } = "400px";
    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public bool ShowToolBar { get; set; } = true;
    [Parameter] public int MinimumIntervalPeriod { get; set; } = 1;
    [Parameter] public int MinimumInterval { get; set; } = 5;
    [Parameter] public bool EnableCompare { get; set; }

    private DataViewConfiguration? _config;
    private DataViewMasterService? _master;
    private PlotlyChartConfiguration? _chart;
    private bool _loading;
    private bool _showQueries;

    protected override async Task OnParametersSetAsync()
    {
        // A new configuration starts a new view; the same one keeps the queries already run.
        if (ReferenceEquals(_config, Config))
        {
            return;
        }
        _config = Config;
        // OrgCode is read only here. A new OrgCode with the same Config instance keeps the old
        // master.
        _master = new DataViewMasterService(OrgCode, Config, StaticDataService, RemoteDataService);
        await RunAllAsync();
    }

    private async Task RunAllAsync()
    {
        // The first StateHasChanged shows the progress bar before the queries run. The second
        // shows the chart and hides the bar.
        _loading = true;
        StateHasChanged();
        await _master!.RunAllQueries();
        Draw();
        _loading = false;
        StateHasChanged();
    }

    private async Task ReloadAsync()
    {
        // Called from the compare dialog. The master's queries are reloaded first, then all of
        // them run and the chart is redrawn.
        _master!.ReloadQueries();
        await RunAllAsync();
    }

    /// <summary>
    /// One subplot per query that has a display, set from its render definition; the main display
    /// gives the title and the grid of subplots.
    /// </summary>
    private void Draw()
    {
        var renderer = new ChartRenderer(_master!.MasterResult).SetTitle(Config.Display?.Title ?? string.Empty);
        // The grid is set only when both the row and the column count are given.
        if (Config.Display?.RowNumber != null && Config.Display.ColumnNumber != null)
        {
            renderer.SetGrid(new Plotly.Blazor.LayoutLib.Grid
            {
                Rows = Config.Display.RowNumber,
                Columns = Config.Display.ColumnNumber,
                Pattern = PatternEnum.Independent,
                Subplots = Config.Display.GridSubplot
            });
        }
        // A query is drawn only if its status is not Unknown and its configuration has a Display;
        // it must pass both.
        var queries = _master.Queries.Where(q => q.Status != DataViewQueryStatus.Unknown).Select(q => q.Id).ToHashSet();
        foreach (var query in Config.Queries!.Where(q => q.Display != null && queries.Contains(q.Id)))
        {
            var display = query.Display;
            // An unknown or empty Category falls back to a line chart; the name match ignores
            // case.
            var subPlot = renderer.AddSubPlot(Enum.TryParse<PlotChartType>(display.Category, true, out var chartType) ? chartType : PlotChartType.LineChart)
                .FromQuery(query.Name)
                .SetXAxisFrom(display.XAxisFrom)
                .SetYAxisFrom(display.Value)
                .SetSeriesFrom(display.Series)
                .SetStacked(display.Target)
                .SetXTitle(display.XAxisTitle)
                .SetYTitle(display.YAxisTitle)
                .SetYAxisAnchor(display.YAxisAnchor)
                .SetYAxisOverlaying(display.YAxisOverlaying)
                .SetYAxisSide(display.YAxisSide)
                .SetTraceHoverTemplate(display.TraceHoverTemplate)
                .SetSeriesId(display.SeriesId)
                .LineShape(display.LineShape);
            if (display.RangeSlider) subPlot.WithRangeSlider();
            if (display.ShowSeriesId) subPlot.ShowSeriesId();
            // Axis numbers that do not parse as integers are ignored, and the subplot keeps its
            // default axis.
            if (int.TryParse(display.OnYAxis, out var yAxis)) subPlot.OnYAxis(yAxis);
            if (int.TryParse(display.OnXAxis, out var xAxis)) subPlot.OnXAxis(xAxis);
            if (display.AddHorizontalLine != null) subPlot.AddHorizontalLine(display.AddHorizontalLine);
            if (display.AddVerticalLine != null) subPlot.AddVerticalLine(display.AddVerticalLine);
            // YRange takes the form "from,to", parsed in the current culture. For example, "0,150"
            // gives 0 to 150. Any other shape, or a part that is not a number, leaves the range
            // unset.
            var range = display.YRange?.Split(',');
            if (range?.Length == 2 && decimal.TryParse(range[0], out var from) && decimal.TryParse(range[1], out var to))
            {
                subPlot.YRange(from, to);
            }
        }
        // Without a cascaded ClientConfig a default one is used.
        _chart = renderer.GetPlotlyChart(ClientConfig ?? new ClientConfig(), Config);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing renders until the first configuration has built a master.
        if (_master == null)
        {
            return;
        }
        if (ShowToolBar)
        {
            builder.OpenComponent<MudToolBar>(0);
            builder.AddComponentParameter(1, nameof(MudToolBar.Dense), true);
            builder.AddComponentParameter(2, nameof(MudToolBar.ChildContent), (RenderFragment)(toolBar =>
            {
                // The range button shows the current range as its text, so the label changes after
                // each selection.
                AddButton(toolBar, 10, _master.MasterDateRange.Text, true, SelectTimeAsync);
                AddButton(toolBar, 20, "Compare", EnableCompare, CompareAsync);
                // Data is offered only when some query can be viewed; ViewDataAsync relies on this
                // for its First call.
                AddButton(toolBar, 30, "Data", _master.Queries.Any(q => q.CanView), ViewDataAsync);
                AddButton(toolBar, 40, "Queries", IsAdmin, () => { _showQueries = !_showQueries; return Task.CompletedTask; });
                AddButton(toolBar, 50, "Report", IsAdmin, ShowReportAsync);
            }));
            builder.CloseComponent();
        }
        if (_showQueries)
        {
            // These controls only redraw from the current results; queries run again only through
            // RunAll.
            builder.OpenComponent<QueriesControl>(60);
            builder.AddComponentParameter(61, nameof(QueriesControl.DataViewMaster), _master);
            builder.AddComponentParameter(62, nameof(QueriesControl.QueryStatusChanged), EventCallback.Factory.Create(this, Redraw));
            builder.AddComponentParameter(63, nameof(QueriesControl.RunAll), EventCallback.Factory.Create(this, RunAllAsync));
            builder.CloseComponent();
            builder.OpenComponent<DisplayControl>(64);
            builder.AddComponentParameter(65, nameof(DisplayControl.DataViewMaster), _master);
            builder.AddComponentParameter(66, nameof(DisplayControl.OnApply), EventCallback.Factory.Create<DataViewConfiguration>(this, _ => Redraw()));
            builder.CloseComponent();
        }
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(70);
            builder.AddComponentParameter(71, nameof(MudProgressLinear.Color), Color.Primary);
            builder.AddComponentParameter(72, nameof(MudProgressLinear.Indeterminate), true);
            builder.CloseComponent();
        }
        if (_chart != null)
        {
            builder.OpenComponent<AlsalioDataServiceChart>(80);
            builder.AddComponentParameter(81, nameof(AlsalioDataServiceChart.Config), _chart.Config);
            builder.AddComponentParameter(82, nameof(AlsalioDataServiceChart.Layout), _chart.Layout);
            builder.AddComponentParameter(83, nameof(AlsalioDataServiceChart.Data), _chart.Data);
            builder.AddComponentParameter(84, nameof(AlsalioDataServiceChart.MinHeight), Height);
            builder.AddComponentParameter(85, nameof(AlsalioDataServiceChart.ShowToolBar), ShowToolBar);
            builder.AddComponentParameter(86, nameof(AlsalioDataServiceChart.DateRange), _master.MasterDateRange);
            builder.AddComponentParameter(87, nameof(AlsalioDataServiceChart.OrgCode), OrgCode);
            builder.CloseComponent();
        }
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, string text, bool visible, Func<Task> onClick)
    {
        if (!visible)
        {
            return;
        }
        // A region per button gives each one its own sequence scope, so the inner numbers 0 to 5
        // can repeat across buttons. Hidden buttons write nothing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, nameof(MudButton.Variant), Variant.Text);
        builder.AddComponentParameter(2, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(3, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(4, nameof(MudButton.ChildContent), (RenderFragment)(content => content.AddContent(5, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void Redraw()
    {
        Draw();
        StateHasChanged();
    }

    /// <summary>
    /// The chosen range and interval become the view's and every query's that follows it; the
    /// queries then run again.
    /// </summary>
    private async Task SelectTimeAsync()
    {
        var parameters = new DialogParameters
        {
            { nameof(DataServiceTimeSelectorDialog.Duration), Config.Duration },
            { nameof(DataServiceTimeSelectorDialog.MinimumIntervalPeriod), MinimumIntervalPeriod },
            { nameof(DataServiceTimeSelectorDialog.MinimumInterval), MinimumInterval },
            { nameof(DataServiceTimeSelectorDialog.AccountPath), AccountPath },
            { nameof(DataServiceTimeSelectorDialog.AccountNumber), Config.Account }
        };
        var dialog = await DialogService.ShowAsync<DataServiceTimeSelectorDialog>("Time range", parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium, CloseButton = true });
        var result = await dialog.Result;
        // A cancelled dialog, or a result of any other type, leaves everything unchanged.
        if (result is not { Canceled: false, Data: DataServiceTimeSelectorDialog.DateTimeSelectionResult selection })
        {
            return;
        }
        // Config is changed in place. Its reference stays the same, so OnParametersSetAsync does
        // not rebuild the master.
        Config.Duration = selection.DateRangeWithText.Text;
        Config.Interval = selection.IntervalWithText.Text;
        foreach (var query in _master!.Queries)
        {
            query.ParentDateRangeChanged(selection.DateRangeWithText);
            query.ParentIntervalChanged(selection.IntervalWithText);
        }
        await RunAllAsync();
    }

    private async Task CompareAsync()
    {
        var parameters = new DialogParameters
        {
            { nameof(DataServiceCompareDialog.DataViewMaster), _master },
            { nameof(DataServiceCompareDialog.Reload), new Action(() => _ = InvokeAsync(ReloadAsync)) },
            { nameof(DataServiceCompareDialog.IsAdmin), IsAdmin },
            { nameof(DataServiceCompareDialog.IsOrgAdmin), IsOrgAdmin }
        };
        await DialogService.ShowAsync<DataServiceCompareDialog>("Compare", parameters,
            new DialogOptions { MaxWidth = MaxWidth.Large, FullWidth = true, CloseButton = true });
    }

    private async Task ViewDataAsync()
    {
        // Only the first viewable query is shown. First throws if none is viewable, and the Data
        // button is shown only when one is.
        var query = _master!.Queries.First(q => q.CanView);
        var parameters = new DialogParameters { { nameof(DataServiceGridDialog.DataResult), query.Data } };
        await DialogService.ShowAsync<DataServiceGridDialog>(query.Name, parameters,
            new DialogOptions { MaxWidth = MaxWidth.Large, FullWidth = true, CloseButton = true });
    }

    private async Task ShowReportAsync()
    {
        // The live configuration is passed, including range and interval changes made in this
        // control.
        var parameters = new DialogParameters { { nameof(DataServiceConfigReportDialog.Config), Config } };
        await DialogService.ShowAsync<DataServiceConfigReportDialog>("Data view configuration", parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true, CloseButton = true });
    }
}
