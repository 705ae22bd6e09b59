/*
 * Picks one concrete chart component from the inherited ChartType value and renders it, passing on
 * the inherited DataResult and, for single-result charts, the ChartId. ChartComponent covers the
 * single-result chart kinds. CompareChartComponent covers the two comparison kinds and passes a
 * second result instead of an id. Both build their render tree by hand rather than from markup, so
 * each branch opens a child component, sets its parameters and closes it before breaking out of
 * the switch.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Controls.Base;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService
{
    /// <summary>
    /// Dispatcher for single-result charts; apart from the element id it declares no data of its
    /// own and reads ChartType and DataResult from the base class.
    /// </summary>
    public class ChartComponent : BaseDataServiceChart
    {
        /// <summary>
        /// Handed unchanged to whichever child chart is rendered; it stays empty when the parent
        /// supplies none.
        /// </summary>
        [Parameter]
        public string ChartId { get; set; } = string.Empty;

        /// <summary>
        /// Each case has its own block of sequence numbers (0-2, 3-5, and so on up to 24-26). When
        /// ChartType changes between renders, the diff therefore sees a different code location and
        /// replaces the child component rather than reusing the old one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            switch (this.ChartType)
            {
                case ChartType.DateTimeSeriesAccumulatedAreaChart:
                    {
                        // The string parameter names bind by name with no compile-time check, so
                        // they must match the child component's property names exactly.
                        __builder.OpenComponent<DateTimeSeriesAccumulatedAreaChart>(0);
                        __builder.AddComponentParameter(1, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(2, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;

                    }
                case ChartType.StackedBarChart:
                    {
                        __builder.OpenComponent<StackedBarChart>(3);
                        __builder.AddComponentParameter(4, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(5, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.ThreeDChart:
                    {
                        __builder.OpenComponent<ThreeDChart>(6);
                        __builder.AddComponentParameter(7, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(8, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.TreeMapChart:
                    {
                        __builder.OpenComponent<TreeMapChart>(9);
                        __builder.AddComponentParameter(10, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(11, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.DateTimeSeriesAreaChart:
                    {
                        __builder.OpenComponent<DateTimeSeriesAreaChart>(12);
                        __builder.AddComponentParameter(13, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(14, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.DateTimeSeriesChart:
                    {
                        __builder.OpenComponent<DateTimeSeriesChart>(15);
                        __builder.AddComponentParameter(16, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(17, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.HeatMapChart:
                    {
                        __builder.OpenComponent<HeatMapChart>(18);
                        __builder.AddComponentParameter(19, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(20, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.ProfileChart:
                    {
                        __builder.OpenComponent<ProfileChart>(21);
                        __builder.AddComponentParameter(22, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(23, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.ProfileDistChart:
                    {

                        __builder.OpenComponent<ProfileDistChart>(24);
                        __builder.AddComponentParameter(25, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(26, "ChartId", this.ChartId);
                        __builder.CloseComponent();
                        break;
                    }
                // A ChartType with no case here renders nothing at all, and that includes the
                // comparison kinds handled by CompareChartComponent.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Dispatcher for comparison charts, which take two results to draw against each other.
    /// </summary>
    public class CompareChartComponent : BaseDataServiceChart
    {

        /// <summary>
        /// The second series for the comparison. EditorRequired only produces a design-time
        /// warning, so a missing value reaches the child chart as null.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public DataResult DataResult2 { get; set; }

        [Parameter]
        [EditorRequired]
        public string ChartId { get; set; } = string.Empty;
        /// <summary>
        /// Follows the same dispatch pattern as ChartComponent. Sequence ranges 0-2 and 3-5 keep
        /// the two chart kinds apart, and both receive DataResult as the first series and
        /// DataResult2 as the second.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            switch (this.ChartType)
            {
                case ChartType.DateTimeSeriesCompareHozChart:
                    {
                        __builder.OpenComponent<DateTimeSeriesCompareHozChart>(0);
                        __builder.AddComponentParameter(1, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(2, "DataResult2", this.DataResult2);
                        __builder.CloseComponent();
                        break;
                    }
                case ChartType.DateTimeSeriesCompareVertChart:
                    {
                        __builder.OpenComponent<DateTimeSeriesCompareVertChart>(3);
                        __builder.AddComponentParameter(4, "DataResult", this.DataResult);
                        __builder.AddComponentParameter(5, "DataResult2", this.DataResult2);
                        __builder.CloseComponent();
                        break;
                    }
                // Any single-result ChartType that reaches this component renders nothing.
                default:
                    break;
            }
        }
    }
}
