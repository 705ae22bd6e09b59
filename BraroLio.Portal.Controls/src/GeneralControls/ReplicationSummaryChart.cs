/*
 * Builds a stacked bar chart that counts replication node summaries per organisation label and
 * status, then renders it through AlsalioBarChart inside a grid item. On every parameter update
 * GetOrgResults replaces _orgSummaryChartData with one bar trace per distinct StatusName in Items.
 * Each bar's height at a label is the number of items whose OrgCode equals that label and whose
 * StatusName matches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.ViewModels.Replication;

namespace BraroLio.Portal.Controls.GeneralControls;

public class ReplicationSummaryChart : AlsalioControlComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AlsalioGridItem>(0);
        __builder.AddAttribute(1, "xs", 12);
        __builder.AddAttribute(2, "sm", 12);
        __builder.AddAttribute(3, "md", Md);
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<AlsalioBarChart>(5);
            __builder2.AddAttribute(6, "MinHeight", "400px");
            __builder2.AddAttribute(7, "BarMode", global::Plotly.Blazor.LayoutLib.BarModeEnum.Stack);
            __builder2.AddAttribute(8, "DownloadImageFileName", "ReplicationSummary");
            __builder2.AddAttribute(9, "ShowToolBar", (global::System.Boolean)(ShowToolbar));
            __builder2.AddAttribute(10, "YTitle", "Status");
            __builder2.AddAttribute(11, "EnableDataDownload", false);
            __builder2.AddAttribute(12, "Title", (global::System.String?)(Title));
            __builder2.AddAttribute(13, "Data", (global::System.Collections.Generic.List<global::Plotly.Blazor.ITrace>)(_orgSummaryChartData));
            __builder2.AddAttribute(14, "ColorWay", (global::System.Collections.Generic.List<global::System.Object>?)(ComponentColorsList));
            __builder2.AddAttribute(15, "HoverTemplate", "%{label}, %{value}");
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    #pragma warning restore 1998

    [Parameter]
    public bool ShowToolbar { get; set; } = false;
    [Parameter]
    public List<string>? OrgList { get; set; }
    [Parameter]
    public List<object>? ComponentColorsList { get; set; }
    [Parameter]
    public List<ReplicationNodeSummaryViewModel> Items { get; set; } = new();
    [Parameter]
    public int Md { get; set; } = 12;
    [Parameter]
    public string? Title { get; set; } = "Org Summary";

    /// <summary>
    /// Holds the traces passed to the chart. It is replaced with a new list on every GetOrgResults
    /// call.
    /// </summary>
    private List<ITrace> _orgSummaryChartData = new List<ITrace>();

    protected override Task OnParametersSetAsync()
    {
        GetOrgResults();
        return base.OnParametersSetAsync();
    }

    /// <summary>
    /// Rebuilds the chart data from Items. Example: items (A, OK), (A, OK), (A, Failed), (B, OK)
    /// with labels [A, B] give an OK trace with Y [2, 1] and a Failed trace with Y [1, 0]. Empty
    /// Items gives no traces.
    /// </summary>
    public void GetOrgResults()
    {
        // A fresh list on each call keeps traces from earlier parameter sets from piling up.
        _orgSummaryChartData = new List<ITrace>();
        string[]? chartLabels = Items.ChartLabels();
        List<object>? labels = chartLabels?.Cast<object>().ToList();
        string[] statuses = Items.Select(x => x.StatusName).Distinct().ToArray();

        for (int i = 0; i < statuses.Length; i++)
        {
            string _statusName = statuses[i];
            List<object> _values = new List<object>();

            // The labels from ChartLabels are used directly as org codes in the match below. If
            // labels is null, j < null is false, so each status trace gets no values and a null X.
            for (int j = 0; j < labels?.Count; j++)
            {
                string? _org = chartLabels?[j];
                var statusCount = Items.Where(x => x.OrgCode == _org && x.StatusName == _statusName);
                _values.Add(statusCount.Count());
            }

            var trace = new Bar
            {
                X = labels,
                Y = _values,
                Name = _statusName
            };

            _orgSummaryChartData?.Add(trace);
        }
    }
}
