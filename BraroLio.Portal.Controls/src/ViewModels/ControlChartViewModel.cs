/*
 * Holds what a Plotly chart control needs: its traces, layout and config, and a reference to the
 * rendered PlotlyChart. It also carries a title, a minimum height, and a table shape of column
 * headers with rows of strings.
 */
using Plotly.Blazor;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Controls.ViewModels
{
    public class ControlChartViewModel
    {
        public IList<ITrace> Data { get; set; }
        public PlotlyChart ChartRef { get; set; }
        public Config Config { get; set; }
        /// <summary>
        /// Static and mutable: readonly fixes only the reference, so a change made through any
        /// instance is seen by all.
        /// </summary>
        public static readonly List<object> Colorway = new()
        {
            "#42A9A1",
            "#71F1D5",
            "#80869E",
            "#66DAFF",
            "#DAF58D",
            "#FFE578",
            "#EF4036",
            "#383843"
        };
        public Layout Layout { get; set; }
        public string MinHeight { get; set; }
        public string Title { get; set; }
        public List<string> Columns { get; set; }
        public List<List<string>> Rows { get; set; }
    }
}
