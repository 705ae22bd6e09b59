/*
 * Renders daily demand as line-and-marker traces inside a grid item, passing them to
 * AlsalioBarChart. OnParametersSetAsync calls GetMonthlyList, which clears _dailyDemandChartData
 * and rebuilds it only when PeakDemand has items. BuildRenderTree then passes that field as the
 * chart's Data, so the chart gets null when there is no peak demand.
 */
#region namespace

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using Plotly.Blazor.Traces.ScatterLib.MarkerLib;
using Plotly.Blazor.Traces.ScatterLib.MarkerLib.ColorBarLib;
using System.Collections;
using BraroLio.Common;

#endregion

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class DailyDemandChart : AlsalioControlComponentBase
    {
        #region Member variables
        /// <summary>
        /// Traces passed to the chart as Data; null unless PeakDemand had items at the last
        /// parameter set.
        /// </summary>
        private List<Plotly.Blazor.ITrace>? _dailyDemandChartData;

        [Parameter]
        public List<DateTime>? TimeList { get; set; }

        [Parameter]
        public bool ShowToolbar { get; set; } = true;

        [Parameter]
        public int Md { get; set; } = 6;

        [Parameter]
        public List<decimal>? Demand { get; set; }

        /// <summary>
        /// PeakDemand alone decides whether any trace is drawn; Demand and OffPeakDemand do not.
        /// </summary>
        [Parameter]
        public List<decimal>? PeakDemand { get; set; }

        [Parameter]
        public List<decimal>? OffPeakDemand { get; set; }

        [Parameter]
        public List<object>? ComponentColorsList { get; set; }

        /// <summary>
        /// The minium height of the chart
        /// </summary>
        [Parameter]
        public string MinHeight { get; set; } = "400px";       



        #endregion


        #region Methods
        /// <summary>
        /// Sequence numbers 0 to 14 are fixed literals for Blazor's diffing and must stay constant
        /// and unique.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioGridItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 12);
            builder.AddComponentParameter(3, "md", Md);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(chartBuilder =>
            {
                chartBuilder.OpenComponent<AlsalioBarChart>(5);
                chartBuilder.AddComponentParameter(6, "MinHeight", MinHeight);
                chartBuilder.AddComponentParameter(7, "BarMode", BarModeEnum.Stack);
                chartBuilder.AddComponentParameter(8, "DownloadImageFileName", "Demand");
                chartBuilder.AddComponentParameter(9, "ShowToolBar", ShowToolbar);
                chartBuilder.AddComponentParameter(10, "YTitle", "kWh");
                chartBuilder.AddComponentParameter(11, "EnableDataDownload", false);
                chartBuilder.AddComponentParameter(12, "Title", "Demand");
                chartBuilder.AddComponentParameter(13, "Data", _dailyDemandChartData);
                chartBuilder.AddComponentParameter(14, "ColorWay", ComponentColorsList);
                chartBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Rebuilds the traces before the base call, so the next render uses the new parameters.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            GetMonthlyList();
            return base.OnParametersSetAsync();
        }
        private void GetMonthlyList()
        {
            // Dates become a two-digit day, an abbreviated month name and a two-digit year. A null
            // TimeList leaves categories null, so each trace's X is null.
            List<object> categories = TimeList?.Select(date => date.ToString("dd MMM yy")).Cast<object>().ToList()!;
            // Cleared first so that traces from an earlier parameter set are not kept when
            // PeakDemand becomes null or empty.
            _dailyDemandChartData = null;

            if (PeakDemand?.Count > 0)
            {
                _dailyDemandChartData = new List<Plotly.Blazor.ITrace>
                {
                    new Plotly.Blazor.Traces.Scatter
                    {
                        // All three lines share the same X categories and match dates by index.
                        // When OffPeakDemand or Demand is null it gets an empty Y list, so that
                        // line plots no points.
                        X = categories,
                        Y = PeakDemand?.Cast<object>().ToList() ?? new List<object>(),
                        Mode = ModeFlag.Lines | ModeFlag.Markers,
                        Name = "Peak Demand",
                    },
                    new Plotly.Blazor.Traces.Scatter
                    {
                        X = categories,
                        Y = OffPeakDemand?.Cast<object>().ToList() ?? new List<object>(),
                        Mode = ModeFlag.Lines | ModeFlag.Markers,
                        Name = "Off-Peak Demand"
                    },
                    new Plotly.Blazor.Traces.Scatter
                    {
                        X = categories,
                        Y = Demand?.Cast<object>().ToList() ?? new List<object>(),
                        Mode = ModeFlag.Lines | ModeFlag.Markers,
                        Name = "Demand"
                    },
                };                
            }   
        }
        #endregion
    }
}
