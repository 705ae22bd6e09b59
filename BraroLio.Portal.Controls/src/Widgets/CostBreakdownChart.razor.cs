/*
 * Shows a cost breakdown as a donut chart in a grid item. Each time parameters are set,
 * GetMonthlyList turns Labels and Values into a single Pie trace with a 0.5 hole. BuildRenderTree
 * then hands that trace to AlsalioPieChart along with the toolbar, tooltip and colour settings.
 * When both lists are null the chart gets an empty trace list; when every value is zero, or there
 * are no labels, it gets null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.Traces;

using BraroLio.Portal.Controls.Examples;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.Widgets;

public partial class CostBreakdownChart : AlsalioControlComponentBase
{

    [Parameter] public List<string> Labels { get; set; }
    [Parameter] public List<double> Values { get; set; }
    /// <summary>
    /// Passed straight to the chart as its ColorWay palette.
    /// </summary>
    [Parameter] public List<object> ComponentColorsList { get; set; }
    [Parameter] public bool ShowToolbar { get; set; } = true;

    [Parameter] public string ToolTip { get; set; }
    private List<Plotly.Blazor.ITrace> _costBreakdownChartData;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Full width on xs and sm screens, and half the row (6 of 12 columns) from md up.
        builder.OpenComponent<AlsalioGridItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "sm", 12);
        builder.AddComponentParameter(3, "md", 6);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<AlsalioPieChart>(5);
            itemBuilder.AddComponentParameter(6, "MinHeight", "400px");
            itemBuilder.AddComponentParameter(7, "DownloadImageFileName", "Cost_Breakdown");
            itemBuilder.AddComponentParameter(8, "Title", "Cost Breakdown");
            itemBuilder.AddComponentParameter(9, "ShowToolBar", ShowToolbar);
            itemBuilder.AddComponentParameter(10, "Data", _costBreakdownChartData);
            itemBuilder.AddComponentParameter(11, "EnableDataDownload", false);
            itemBuilder.AddComponentParameter(12, "ToolTip", ToolTip);
            itemBuilder.AddComponentParameter(13, "ColorWay", ComponentColorsList);
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Rebuilds the trace before the base call, so each new Labels and Values pair shows in the
    /// next render.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        GetMonthlyList();
        return base.OnParametersSetAsync();
    }




    private void GetMonthlyList()
    {
        // Only when both are null does the chart get an empty list rather than null; with just one
        // of them null, processing continues.
        if (Values == null && Labels == null)
        {
            _costBreakdownChartData = new List<ITrace>();
            return;
        }
        if (Values != null)
        {
            // All returns true for an empty list, so Values = [] ends here with null, as does [0,
            // 0, 0].
            if (Values.All(n => n == 0))
            {
                _costBreakdownChartData = null;
                return;
            }
        }
        // Missing or empty labels give null even when values exist; for example, Values [5, 3]
        // with Labels null builds no Pie.
        if (Labels?.Count > 0)
        {
            _costBreakdownChartData = new List<ITrace>
            {
                new Pie
                {
                    // Both lists are converted to object lists for the Pie trace, and a null
                    // Values becomes an empty list.
                    Values =  Values?.Cast<object>().ToList() ?? new List<object>(),
                    Labels = Labels?.Cast<object>().ToList() ?? new List<object>(),
                    Hole = 0.5m
                }
            };
        }
        else
        {
            _costBreakdownChartData = null;
        }
    }
}
