/*
 * Builds a Plotly chart description from named query results through a fluent builder: callers set
 * title, grid and theme, add subplots, then call GetPlotlyChart. GetPlotlyChart fills a shared
 * Config, Layout and trace list with theme colours, palette, legend and title, then checks the
 * source data. Only if that check passes does each subplot, in the order it was added, write its
 * traces and layout changes into the shared objects. Subplots read their data back through
 * GetDataResult.
 */
using Plotly.Blazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Controls.General;
using System.Diagnostics;

namespace BraroLio.Portal.Controls.Helpers
{
    public class ChartRenderer
    {
        private Plotly.Blazor.LayoutLib.Grid Grid;
        private ChartTheme ChartTheme;
        /// <summary>
        /// Validate changes these results in place by normalising them and adding column analysis.
        /// </summary>
        internal Dictionary<string, DataResult> SourceData { get; set; }
        private string Title = string.Empty;
        private List<SubPlot> SubPlots = new();
        public string IntervalType = string.Empty;

        public ChartRenderer(Dictionary<string, DataResult> sourceData)
        {
            SourceData = sourceData;
        }

        public ChartRenderer SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ChartRenderer SetGrid(Plotly.Blazor.LayoutLib.Grid layoutGrid)
        {
            Grid = layoutGrid;
            return this;
        }

        public ChartRenderer SetTheme(ChartTheme chartTheme)
        {
            ChartTheme = chartTheme;
            return this;
        }

        /// <summary>
        /// The subplot keeps a reference to this renderer and is returned so the caller can
        /// configure it; render order follows call order.
        /// </summary>
        public SubPlot AddSubPlot(PlotChartType chartType)
        {
            var subPlot = new SubPlot(this, chartType);
            SubPlots.Add(subPlot);
            return subPlot;
        }

        /// <summary>
        /// Log lines carry elapsed milliseconds from the stopwatch so the subplot phase can be
        /// timed.
        /// </summary>
        public PlotlyChartConfiguration GetPlotlyChart(ClientConfig _ClientConfig, DataViewConfiguration _DataViewConfig)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            Console.WriteLine("Start GetPlotlyChart");
            Plotly.Blazor.Config config = new Plotly.Blazor.Config()
            {
                Responsive = true

            };
            var layout = new Plotly.Blazor.Layout();
            var chartDataCollection = new List<ITrace>();
            if (Grid != null)
            {
                layout.Grid = Grid;
            }

            // With no theme set, both backgrounds and the font colour are left null.
            layout.PaperBgColor = ChartTheme?.BgColor;
            layout.PlotBgColor = ChartTheme?.BgColor;
            layout.Font = new Plotly.Blazor.LayoutLib.Font
            { Color = ChartTheme?.FontColor };

            // Palette strings are boxed to object because Colorway is an object list.
            layout.Colorway = _ClientConfig.ComponentColorPalette.Select(color => (object)color).ToList();
            // A horizontal legend at Y = -0.35 sits below the plotting area.
            layout.Legend = new List<Plotly.Blazor.LayoutLib.Legend>() { new Plotly.Blazor.LayoutLib.Legend() { Y = -0.35M, Orientation = Plotly.Blazor.LayoutLib.LegendLib.OrientationEnum.H } };
            layout.Title = new Plotly.Blazor.LayoutLib.Title() { Text = Title, X = 0.05M };

            // When the data check fails, the themed layout is still returned, but with no traces.
            if (Validate())
            {
                Console.WriteLine($"GetPlotlyChart - sub plots {stopwatch.ElapsedMilliseconds}");


                foreach (var subPlot in SubPlots)
                {

                    // Each subplot gets the same config, layout and trace list, so what it adds
                    // builds on what earlier subplots wrote.
                    subPlot.GetPlotlyChart(this, ref config, ref layout, ref chartDataCollection, _DataViewConfig);
                }
                Console.WriteLine($"GetPlotlyChart - sub plots end  {stopwatch.ElapsedMilliseconds}");
                PlotlyChartConfiguration configuration = new PlotlyChartConfiguration(config, layout, chartDataCollection);
                Console.WriteLine($"GetPlotlyChart - return   {stopwatch.ElapsedMilliseconds}");

                return configuration;
            }
            return new PlotlyChartConfiguration(config, layout, new List<ITrace>());
        }

        /// <summary>
        /// Any missing, erroring or empty result makes the whole chart return false. An empty
        /// subplot list throws instead.
        /// </summary>
        private bool Validate()
        {

            if (SourceData == null || SourceData.Count == 0)
            {
                Console.WriteLine("No Data to Render");
                return false;
            }

            foreach (string key in SourceData.Keys)
            {
                if (SourceData[key] == null)
                {
                    Console.WriteLine("Data Not Found for Key" + key);
                    return false;
                }
                var dataResult = SourceData[key];
                if (dataResult.Error || dataResult.Rows == 0)
                {
                    Console.WriteLine("Error Occured - No Data Available");
                    return false;
                }
                // The flags keep normalisation and column analysis to once per result across
                // repeated renders.
                if (!dataResult.Normalised)
                {
                    dataResult.NormaliseDataTypes();
                }
                if (!dataResult.AnalysisComplete)
                {
                    dataResult.CreateColumnAnalysis();
                }
            }

            if (SubPlots.Count == 0)
            {
                throw new InvalidOperationException("No subplots to render");
            }
            foreach (var subPlot in SubPlots)
            {
                subPlot.Validate();
            }

            return true;

        }

        /// <summary>
        /// Scans keys instead of indexing because the dictionary's own comparer may be
        /// case-sensitive. For example, a query of "sales" finds key "Sales". If no key matches, it
        /// throws instead of returning null.
        /// </summary>
        internal DataResult GetDataResult(string query)
        {
            var key = SourceData.Keys.FirstOrDefault(x => x.Equals(query, StringComparison.OrdinalIgnoreCase)) ?? throw new InvalidOperationException("Data not found for query " + query);
            return SourceData[key];
        }
    }

    public class ChartConfiguration
    {
    }

}
