/*
 * Draws a dashboard tile for one purchase contract as a Blazor component, building its render tree
 * in code instead of markup. BuildRenderTree wraps a fixed-height container in a paper. That
 * container shows skeleton placeholders while Loading is true, a legend plus a horizontal row of
 * per-period buttons once a contract is present, and otherwise a short message. Each period button
 * holds a card with the period code and a donut chart of purchased, pending and remaining
 * percentages, with the price and completed percentage written inside the ring. Clicking a button
 * raises OnProductPeriodSelected, and the highlight is taken only from the SelectedProductPeriodId
 * parameter, so it changes only when that value is set from outside.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
    [Authorize]
    public class ContractTile : ComponentBase
    {
        /// <summary>
        /// The palette order must match the data order built in RenderPeriodButton (purchased,
        /// pending, remaining), and the legend in RenderContract repeats the same three colour
        /// strings, so change all three places together. The built-in legend is hidden because the
        /// tile draws its own.
        /// </summary>
        private readonly ChartOptions _chartOptions = new ChartOptions
        {
            ShowLegend = false,
            ChartPalette = new[] { "#0ac36aa6", "#ffd41ea8", "#ef121273" }
        };

        /// <summary>
        /// Inline style strings handed to each period button by GetButtonColor.
        /// </summary>
        private readonly string _selectedColor = "background-color:lightgray";
        private readonly string _defaultColor = "background-color:transparent";

        [Parameter]
        public PpDashboardItemDto PpDashboardItemDto { get; set; }

        /// <summary>
        /// Zero is treated as "nothing chosen yet"; GetButtonColor then highlights the first period
        /// instead.
        /// </summary>
        [Parameter]
        public int SelectedProductPeriodId { get; set; }

        [Parameter]
        public EventCallback<(int ProductPeriodId, string ContractNumber, int PurchaseContractPeriodId, string Code, string Name)> OnProductPeriodSelected { get; set; }

        /// <summary>
        /// Starts as true, so a tile shows skeletons until a parent sets it to false.
        /// </summary>
        [Parameter]
        public bool Loading { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Style", "width: 100%");
            // The method group is passed as the paper's child content, so RenderContainer runs
            // whenever MudPaper renders its children.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderContainer);
            builder.CloseComponent();
        }

        private void RenderContainer(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "height: 265px; display: flex; justify-content: center;align-items: center");

            // Loading wins over data: skeletons are shown even if a contract is already present.
            // The regions give each helper its own sequence-number space, so the helpers can start
            // their numbering at 0 without clashing with this method's numbers.
            if (Loading)
            {
                builder.OpenRegion(2);
                RenderLoading(builder);
                builder.CloseRegion();
            }
            else if (PpDashboardItemDto?.PurchaseContract != null)
            {
                // The null-conditional check sends both a null DTO and a DTO without a
                // PurchaseContract to the "No data available" branch.
                builder.OpenRegion(3);
                RenderContract(builder);
                builder.CloseRegion();
            }
            else
            {
                builder.AddMarkupContent(4, "<div>No data available</div>");
            }

            builder.CloseElement();
        }

        private static void RenderLoading(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2");
            builder.AddComponentParameter(3, "Style", "overflow-x: auto; white-space: nowrap; width: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(0);
                content.AddComponentParameter(1, "Style", "padding: 8px");
                content.AddComponentParameter(2, "Spacing", 1);
                content.AddComponentParameter(3, "Class", "justify-end");
                // Three small rectangles stand in for the three legend entries drawn by
                // RenderContract.
                content.AddAttribute(4, "ChildContent", RenderSkeletons(3, "90px", "25px"));
                content.CloseComponent();

                content.OpenComponent<MudStack>(5);
                content.AddComponentParameter(6, "Spacing", 4);
                content.AddComponentParameter(7, "Class", "p-2");
                content.AddComponentParameter(8, "Row", true);
                content.AddComponentParameter(9, "Style", "overflow-x: hidden; white-space: nowrap;");
                // Twelve placeholders with the 170px width of a real period card fill the row
                // while data loads.
                content.AddAttribute(10, "ChildContent", RenderSkeletons(12, "170px", "203px"));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static RenderFragment RenderSkeletons(int count, string width, string height) => builder =>
        {
            // Every iteration emits the same sequence numbers without keys, so on re-render the
            // diff matches skeletons by position.
            for (var i = 0; i < count; i++)
            {
                builder.OpenComponent<MudItem>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSkeleton>(0);
                    item.AddComponentParameter(1, "SkeletonType", SkeletonType.Rectangle);
                    item.AddComponentParameter(2, "Width", width);
                    item.AddComponentParameter(3, "Height", height);
                    item.CloseComponent();
                }));
                builder.CloseComponent();
            }
        };

        private void RenderContract(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2");
            builder.AddComponentParameter(3, "Style", "overflow-x: auto; white-space: nowrap; width: 100%;");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudGrid>(0);
                content.AddComponentParameter(1, "Spacing", 1);
                content.AddComponentParameter(2, "Class", "justify-end");
                content.AddComponentParameter(3, "Style", "width:99%");
                content.AddAttribute(4, "ChildContent", (RenderFragment)(legend =>
                {
                    legend.AddContent(0, RenderLegendItem("#0ac36aa6", "Purchased"));
                    legend.AddContent(1, RenderLegendItem("#ffd41ea8", "Pending"));
                    legend.AddContent(2, RenderLegendItem("#ef121273", "Remaining"));
                }));
                content.CloseComponent();

                content.OpenComponent<MudStack>(5);
                content.AddComponentParameter(6, "Class", "p-2");
                content.AddComponentParameter(7, "Row", true);
                content.AddComponentParameter(8, "Style", "overflow-x: auto; white-space: nowrap;");
                content.AddAttribute(9, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudItem>(0);
                    stack.AddAttribute(1, "ChildContent", (RenderFragment)(periods =>
                    {
                        // A missing periods list becomes an empty sequence, which leaves an empty
                        // row instead of throwing.
                        var items = PpDashboardItemDto?.PurchaseContract?.PurchaseContractPeriods
                                    ?? Enumerable.Empty<PurchaseContractPeriodDataDto>();
                        foreach (var item in items)
                        {
                            // A region per period restarts sequence numbering for each
                            // RenderPeriodButton call, so repeated items do not share numbers
                            // inside one frame range.
                            periods.OpenRegion(0);
                            RenderPeriodButton(periods, item);
                            periods.CloseRegion();
                        }
                    }));
                    stack.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static RenderFragment RenderLegendItem(string color, string label) => builder =>
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "Class", "my-1 mx-1");
            builder.AddComponentParameter(2, "Style", "display: flex; align-items:center;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                // The colour is interpolated directly into raw markup and reuses MudBlazor's
                // legend-marker class, so the swatch looks like a chart legend.
                item.AddMarkupContent(0, $"<span class=\"mud-chart-legend-marker\" style=\"background-color:{color}\"></span>");
                item.OpenComponent<AlsalioText>(1);
                item.AddComponentParameter(2, "Class", "ml-3");
                item.AddComponentParameter(3, "Typo", Typo.body2);
                item.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        };

        private void RenderPeriodButton(RenderTreeBuilder builder, PurchaseContractPeriodDataDto item)
        {
            // The three values come from methods on the period DTO. Their order fixes which
            // palette colour each slice receives.
            var data = new double[]
            {
                item.PurchasedVolumePercentage(),
                item.PendingVolumePercentage(),
                item.RemainingVolumePercentage()
            };

            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Class", "ma-1");
            builder.AddComponentParameter(2, "Style", GetButtonColor(item));
            // The lambda captures this item, so each button reports its own period when clicked.
            builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectProductPeriod(item)));
            builder.AddComponentParameter(4, "DropShadow", true);
            builder.AddAttribute(5, "ChildContent", RenderPeriodCard(item, data));
            builder.CloseComponent();
        }

        private RenderFragment RenderPeriodCard(PurchaseContractPeriodDataDto item, double[] data) => builder =>
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Width", "170px");
            builder.AddComponentParameter(3, "Style", "border:2px solid darkgrey");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudText>(0);
                card.AddComponentParameter(1, "Class", "pa-2");
                card.AddComponentParameter(2, "Style", "text-align:center; font-weight:bold; border-bottom:2px solid darkgrey");
                // The period code is the card's title, separated from the chart by a bottom
                // border.
                card.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, item.ProductPeriod.Code)));
                card.CloseComponent();

                card.OpenComponent<MudChart>(4);
                card.AddComponentParameter(5, "ChartType", ChartType.Donut);
                card.AddComponentParameter(6, "Width", "160px");
                card.AddComponentParameter(7, "Height", "160px");
                // The chart draws the three-value array prepared by RenderPeriodButton with the
                // shared options, so all cards use the same colours.
                card.AddComponentParameter(8, "InputData", data);
                card.AddComponentParameter(9, "ChartOptions", _chartOptions);
                card.AddAttribute(10, "CustomGraphics", (RenderFragment)(graphics =>
                {
                    // Currency formatting follows the current culture; a null average price shows
                    // a bare "0" with no currency symbol.
                    var price = item.VolumeWeightedAvgPrice?.ToString("C") ?? "0";
                    var completed = item.CompletedVolumePercentage();
                    // An exact zero is special-cased because "#.0" would render it as ".0". Other
                    // values keep one decimal, for example 42.37 gives "42.4%", but values below 1
                    // lose the leading zero, for example 0.5 gives ".5%".
                    var completedText = completed == 0d ? "0%" : completed.ToString("#.0") + "%";

                    graphics.OpenRegion(0);
                    // A y of 43% puts the price just above the ring's centre and 57% puts the
                    // percentage just below it. Only the price gets an explicit font family.
                    AddDonutText(graphics, "43%", "Helvetica", price);
                    graphics.CloseRegion();

                    graphics.OpenRegion(1);
                    AddDonutText(graphics, "57%", null, completedText);
                    graphics.CloseRegion();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        };

        private static void AddDonutText(RenderTreeBuilder builder, string y, string fontFamily, string text)
        {
            builder.OpenElement(0, "text");
            // Centring relies on x at 50% together with middle anchoring and baseline. The font
            // size of 5 is in the chart's SVG user units, not in CSS pixels.
            builder.AddAttribute(1, "class", "donut-inner-text");
            builder.AddAttribute(2, "x", "50%");
            builder.AddAttribute(3, "y", y);
            builder.AddAttribute(4, "dominant-baseline", "middle");
            builder.AddAttribute(5, "text-anchor", "middle");
            builder.AddAttribute(6, "fill", "black");
            // Skipping sequence 7 when no font is given is allowed, because sequence numbers only
            // need to increase.
            if (fontFamily != null)
            {
                builder.AddAttribute(7, "font-family", fontFamily);
            }
            builder.AddAttribute(8, "font-size", "5");
            builder.AddContent(9, text);
            builder.CloseElement();
        }

        private Task SelectProductPeriod(PurchaseContractPeriodDataDto item)
        {
            // The tuple fields follow the order of the callback's named tuple. PurchaseContract is
            // dereferenced directly because buttons are rendered only after RenderContainer has
            // confirmed that the contract is not null.
            return OnProductPeriodSelected.InvokeAsync((
                item.ProductPeriodId,
                PpDashboardItemDto.PurchaseContract.ContractNumber,
                item.PurchaseContractPeriodId,
                item.ProductPeriod.Code,
                item.ProductPeriod.Name));
        }

        /// <summary>
        /// Example with periods whose ProductPeriodIds are 5 then 7. With a selection of 0, period
        /// 5 matches the first-period rule and is grey, while 7 differs from 0 and stays
        /// transparent. With a selection of 7, period 5 is transparent and 7 is grey. A period
        /// whose own id is 0 is also grey while nothing is selected, because it passes the
        /// inequality check.
        /// </summary>
        private string GetButtonColor(PurchaseContractPeriodDataDto item)
        {
            if (SelectedProductPeriodId == 0 &&
                PpDashboardItemDto?.PurchaseContract?.PurchaseContractPeriods?.FirstOrDefault()?.ProductPeriodId == item.ProductPeriodId)
            {
                return _selectedColor;
            }

            if (SelectedProductPeriodId != item.ProductPeriodId)
            {
                return _defaultColor;
            }

            // Reached only when the item's ProductPeriodId equals the current selection.
            return _selectedColor;
        }
    }
}
