/*
 * Renders daily consumption as a stacked bar chart inside a grid item, rebuilding its Plotly
 * traces each time parameters are set. OnParametersSetAsync calls GetDailyList, which stores the
 * traces in _dailyConsumptionChartData, and BuildRenderTree then passes that field to
 * AlsalioBarChart as its Data. With a site code on SelectedAccount the chart shows one stacked bar
 * per status series; without one it shows a single total bar. In both cases a last-year line is
 * added when that series holds any nonzero value.
 */
#region Namespace

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using Plotly.Blazor.Traces.ScatterLib.MarkerLib;
using BraroLio.Portal.Controls.ViewModels.Dashboard;

#endregion

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class DailyConsumptionChart : AlsalioControlComponentBase
    {
        #region Member variables

        /// <summary>
        /// Traces passed to the chart as Data. GetDailyList rebuilds them on every parameter set
        /// and leaves them as null, an empty list or a filled list, depending on which branch
        /// matches.
        /// </summary>
        private List<Plotly.Blazor.ITrace>? _dailyConsumptionChartData;

        [Parameter]
        public bool ShowToolbar { get; set; } = true;

        /// <summary>
        /// Column span passed as md to the grid item; xs and sm are fixed at 12.
        /// </summary>
        [Parameter]
        public int Md { get; set; } = 6;
        [Parameter]
        public AccountItemViewModel SelectedAccount { get; set; }
        [Parameter]
        public List<DateTime>? TimeList { get; set; }
        [Parameter]
        public List<decimal>? Actual { get; set; }

        [Parameter]
        public List<decimal>? Final { get; set; }
        [Parameter]
        public List<decimal>? Substituted { get; set; }
        [Parameter]
        public List<decimal>? Missing { get; set; }
        [Parameter]
        public List<decimal>? LastYear { get; set; }
        [Parameter]
        public List<decimal>? Estimated { get; set; }
        /// <summary>
        /// Unlike the other status series, Projected does not have to be non-empty for the
        /// per-status bars to be drawn; when it is null its bar gets an empty Y list.
        /// </summary>
        [Parameter]
        public List<decimal>? Projected { get; set; }

        [Parameter]
        public List<object>? ComponentColorsList { get; set; }

        [Parameter]
        public string? ToolTip { get; set; }

        /// <summary>
        /// The minium height of the chart
        /// </summary>
        [Parameter]
        public string MinHeight { get; set; } = "400px";

        /// <summary>
        /// Per-day totals. With a site code they become each bar's CustomData, so the hover shows
        /// the day's total; without one they are the only bar plotted. Entries pair with TimeList
        /// by index.
        /// </summary>
        [Parameter]
        public List<decimal>? TotalConsumptions { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sequence numbers 0 to 16 are fixed literals so Blazor's diffing can match frames between
        /// renders; keep them constant and unique when adding parameters.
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
                chartBuilder.AddComponentParameter(8, "DownloadImageFileName", "Daily_Consumption");
                chartBuilder.AddComponentParameter(9, "ShowToolBar", ShowToolbar);
                chartBuilder.AddComponentParameter(10, "YTitle", "kWh");
                chartBuilder.AddComponentParameter(11, "Title", "Daily Consumption");
                chartBuilder.AddComponentParameter(12, "EnableDataDownload", false);
                chartBuilder.AddComponentParameter(13, "Data", _dailyConsumptionChartData);
                chartBuilder.AddComponentParameter(14, "HoverTemplate", "%{label} - %{value}(kWh)");
                chartBuilder.AddComponentParameter(15, "ToolTip", ToolTip);
                chartBuilder.AddComponentParameter(16, "ColorWay", ComponentColorsList);
                chartBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Rebuilds the traces synchronously before the base call, so the render that follows a
        /// parameter change already sees the new data.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            GetDailyList();
            return base.OnParametersSetAsync();
        }

        private void GetDailyList()
        {
            // Formats each date as a two-digit day, an abbreviated month name from the current
            // culture and a two-digit year. When TimeList is null, categories is null and every
            // trace gets a null X.
            List<object> categories = TimeList?.Select(date => date.ToString("dd MMM yy")).Cast<object>().ToList()!;
            // The per-status view needs a site code and non-empty Actual, Estimated, Missing,
            // Substituted, LastYear and Final. If a site code is set but any of these is empty, or
            // only some of them are null, no branch matches until the final else, which sets the
            // data to null.
            if (!string.IsNullOrEmpty(SelectedAccount?.SiteCode) && Actual?.Count > 0 && Estimated?.Count > 0 && Missing?.Count > 0 && Substituted?.Count > 0 && LastYear?.Count > 0 && Final?.Count > 0)
            {
                // Six bars stacked per date, in this order; the Final series is labelled Final
                // Substitute. Every bar carries TotalConsumptions as CustomData, so %{customdata}
                // in the hover shows the day's total beside the bar's own value.
                _dailyConsumptionChartData = new List<Plotly.Blazor.ITrace>()
                {
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = Actual?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Actual",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    },
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = Estimated?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Estimated",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    },
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = Projected?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Projected",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    },
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = Missing?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Missing",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    },
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y =Substituted?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Substituted",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    },
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = Final?.Cast<object>().ToList() ?? new List<object>(),
                        CustomData = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Final Substitute",
                        HoverTemplate = "%{label}, %{value}(kWh)<br>Total: %{customdata}(kWh)"
                    }
                };
                // LastYear is non-null here because the branch condition required it to have
                // items. The line is added only if at least one value is nonzero, so an all-zero
                // series draws no Last Year line.
                if (LastYear.Any(num => num != 0))
                {
                    _dailyConsumptionChartData.Add(new Plotly.Blazor.Traces.Scatter
                    {
                        X = categories,
                        Y = LastYear?.Cast<object>().ToList() ?? new List<object>(),
                        Mode = ModeFlag.Lines | ModeFlag.Markers,
                        Name = "Last Year"
                    });
                }
            }
            else if (!string.IsNullOrEmpty(SelectedAccount?.SiteCode) && Actual == null && Estimated == null && Missing == null && Substituted == null && LastYear == null && Final == null)
            {
                // A site is chosen but none of the series is bound, which gives an empty trace
                // list rather than null; Projected is not checked here.
                _dailyConsumptionChartData = new List<Plotly.Blazor.ITrace>();
            }
            else if (string.IsNullOrEmpty(SelectedAccount?.SiteCode) && TotalConsumptions?.Count > 0)
            {
                // Without a site code only the day totals are plotted, as one bar named
                // Consumption with no CustomData.
                _dailyConsumptionChartData = new List<Plotly.Blazor.ITrace>
                {
                    new Plotly.Blazor.Traces.Bar
                    {
                        X = categories,
                        Y = TotalConsumptions?.Cast<object>().ToList() ?? new List<object>(),
                        Name = "Consumption",
                        HoverTemplate = "%{label}, %{value}(kWh)",
                    },
                };
                // The branch condition did not check LastYear here, so the null test is needed
                // before calling Any.
                if (LastYear != null && LastYear.Any(num => num != 0))
                {
                    _dailyConsumptionChartData.Add(new Plotly.Blazor.Traces.Scatter
                    {
                        X = categories,
                        Y = LastYear?.Cast<object>().ToList() ?? new List<object>(),
                        Mode = ModeFlag.Lines | ModeFlag.Markers,
                        Name = "Last Year"
                    });
                }
            }
            else if (string.IsNullOrEmpty(SelectedAccount?.SiteCode) && TotalConsumptions == null)
            {
                // No site and no totals bound gives an empty list; a non-null but empty
                // TotalConsumptions falls through to null below.
                _dailyConsumptionChartData = new List<Plotly.Blazor.ITrace>();
            }
            else
            {
                // Reached for mixed or partly empty inputs; it also clears any traces left from an
                // earlier parameter set.
                _dailyConsumptionChartData = null;
            }
        }

        #endregion
    }
}
