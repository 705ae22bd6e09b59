/*
 * Renders a stacked bar chart of daily energy use split into time-of-use categories, placed inside
 * a grid item. Each time parameters are set, the category lists are turned into Plotly bar traces
 * that share date labels built from TimeList. The render tree then passes those traces and the
 * colour list to the bar chart. When the peak list is null or empty, the chart gets null data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using System.Collections.Generic;
using System;
using BraroLio.Portal.Controls.Base;
using System.Threading.Tasks;
using System.Linq;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class DailyConsumptionByTOUChart : AlsalioControlComponentBase
    {
        [Parameter] public List<DateTime> TimeList { get; set; }
        [Parameter] public List<decimal> GenerationConsumptions { get; set; }
        [Parameter] public List<decimal> PeakConsumptions { get; set; }
        [Parameter] public List<decimal> OffPeakConsumptions { get; set; }
        [Parameter] public List<decimal> ShoulderConsumptions { get; set; }
        [Parameter] public List<decimal> FlatConsumptions { get; set; }
        [Parameter] public List<decimal> ControlledLoadConsumptions { get; set; }
        [Parameter] public List<decimal> OtherConsumptions { get; set; }
        /// <summary>
        /// Passed as the chart's ColorWay, which Plotly applies to traces in order, so the entries
        /// line up with Peak, Off-Peak, Shoulder, Flat, ControlledLoad, Other.
        /// </summary>
        [Parameter] public List<object> ComponentColorsList { get; set; }
        [Parameter] public bool ShowToolbar { get; set; } = true;
        /// <summary>
        /// Sent as the grid item's md value, while xs and sm are fixed at 12.
        /// </summary>
        [Parameter] public int Md { get; set; } = 6;
        [Parameter] public string MinHeight { get; set; } = "400px";

        /// <summary>
        /// Written by GetMonthlyList and read by BuildRenderTree. OnParametersSetAsync runs before
        /// the render that follows a parameter change, so the render sees the current traces.
        /// </summary>
        private List<ITrace> _monthlyConsumptionChartData;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diffing can match frames between
            // renders.
            builder.OpenComponent<AlsalioGridItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 12);
            builder.AddComponentParameter(3, "md", Md);
            // The chart is nested as the grid item's child content, so it takes the grid item's
            // width.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(chartBuilder =>
            {
                chartBuilder.OpenComponent<AlsalioBarChart>(5);
                chartBuilder.AddComponentParameter(6, "MinHeight", MinHeight);
                // Stack mode places the six traces on top of each other, so each bar's height is
                // that day's total across all categories.
                chartBuilder.AddComponentParameter(7, "BarMode", BarModeEnum.Stack);
                chartBuilder.AddComponentParameter(8, "DownloadImageFileName", "Daily_Consumption_TOU");
                chartBuilder.AddComponentParameter(9, "ShowToolBar", ShowToolbar);
                chartBuilder.AddComponentParameter(10, "YTitle", "kWh");
                chartBuilder.AddComponentParameter(11, "EnableDataDownload", false);
                chartBuilder.AddComponentParameter(12, "Title", "Daily Consumption by Time of Use");
                chartBuilder.AddComponentParameter(13, "Data", _monthlyConsumptionChartData);
                chartBuilder.AddComponentParameter(14, "ColorWay", ComponentColorsList);
                chartBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override Task OnParametersSetAsync()
        {
            // Traces are rebuilt on every parameter update, so new lists replace the old chart
            // data.
            GetMonthlyList();

            return base.OnParametersSetAsync();
        }

        private void GetMonthlyList()
        {
            // Each date becomes a day, abbreviated-month, two-digit-year label. The cast to object
            // matches the trace's X type. A null TimeList leaves the labels null.
            var monthLabels = TimeList?.Select(date => date.ToString("dd MMM yy")).Cast<object>().ToList();

            // Cleared first, so an empty peak list on a later update does not leave the old traces
            // showing.
            _monthlyConsumptionChartData = null;

            // Only the peak list decides whether traces are built. Any other category that is null
            // gets an empty Y list and draws no bars.
            if (this.PeakConsumptions?.Count > 0)
            {
                _monthlyConsumptionChartData = new List<ITrace>
                {
                    new Bar()
                    {
                        // Every trace shares this label list, and Y values pair with labels by
                        // index.
                        X = monthLabels,
                        Y = PeakConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Peak"
                    },
                    new Bar()
                    {
                        X = monthLabels,
                        Y = OffPeakConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Off-Peak"
                    },
                    new Bar()
                    {
                        X = monthLabels,
                        Y = ShoulderConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Shoulder"
                    },
                    new Bar()
                    {
                        X = monthLabels,
                        Y = FlatConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Flat"
                    },new Bar()
                    {
                        X = monthLabels,
                        Y = ControlledLoadConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "ControlledLoad"
                    },new Bar()
                    {
                        X = monthLabels,
                        Y = OtherConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Other"
                    }
                };

            }
        }
    }
}
