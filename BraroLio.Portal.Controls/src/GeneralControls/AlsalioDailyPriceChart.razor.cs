/*
 * Prepares the data for a Plotly daily price line chart. Each time parameters are set,
 * GenerateChart keeps the DailyPrices from the last MaxMonths months, sorts them by date and
 * builds a single Scatter trace from them. The X values are day/month labels and the Y values are
 * prices. When no price falls in the window, the trace list is empty.
 */
using Microsoft.AspNetCore.Components;
using Plotly.Blazor;
using System.Globalization;
using BraroLio.Portal.Controls.ViewModels;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioDailyPriceChart : AlsalioControlComponentBase
    {
        private List<ITrace> _chartData;
        public AlsalioDailyPriceChart() { }
        [Parameter]
        public bool ShowToolbar { get; set; } = true;

        [Parameter]
        public string UnitPrice { get; set; } = "$";

        [Parameter]
        public int MaxMonths { get; set; } = 12;

        [Parameter]
        public string Title { get; set; } = "Daily Price Trend";

        [Parameter] public List<object> ComponentColorsList { get; set; }

        [Parameter] 
        public string ToolTip { get; set; }

        private string YTitle => "Price " + UnitPrice;

        [Parameter]
        public required List<DailyPrice> DailyPrices { get; set; }

        protected override Task OnParametersSetAsync()
        {
            GenerateChart();
            return base.OnParametersSetAsync();
        }
        private void GenerateChart()
        {
            // The window is measured back from the current UTC time, so with MaxMonths 12 on 15
            // March only points from 15 March of the previous year onward are kept.
            var lowerBoundDate = DateTime.UtcNow.AddMonths(-MaxMonths);
            // Sorting after filtering keeps X in date order, so the line joins points
            // chronologically whatever order DailyPrices arrives in.
            var data = DailyPrices.Where(x => x.DateTime >= lowerBoundDate).OrderBy(x => x.DateTime).ToList();
            if (data.Count > 0)
            {
                _chartData = new List<ITrace>()
                {
                    new Plotly.Blazor.Traces.Scatter()
                    {
                        // The format dd/MM with the invariant culture turns 5 March into the label
                        // 05/03, and the year is not shown.
                        X = data.Select(x => x.Date().ToString("dd/MM",CultureInfo.InvariantCulture)).Cast<object>().ToList(),
                        Y = data.Select(x => x.Price).Cast<object>().ToList(),
                        Name = "Daily Trend",
                        HoverTemplate = "%{x}, $%{y}"
                    }
                };
            }
            else
            {
                // Replacing the list instead of keeping the old one drops the traces from any
                // earlier parameter set.
                _chartData = new List<ITrace>();
            }
        }
    }
}
