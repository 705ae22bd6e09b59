/*
 * Shows one price-history record as a single-row MudBlazor table with columns for last, bid,
 * offer, open, high, low, volume and last close. OnParametersSet records whether a record was
 * supplied, and BuildRenderTree combines that with the Loading flag to pick one of three outputs:
 * an empty table with a progress indicator, a one-row table, or an empty table with a warning.
 * OnParametersSet runs before the re-render after each parameter update, so the flag reflects the
 * current CurrentPrice when the table is built.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
    [Authorize]
    public class MarketTable : ComponentBase
    {
        [Parameter]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// The single record shown in the table; once loading has finished, a null value produces
        /// the warning instead of a row.
        /// </summary>
        [Parameter]
        public ProductPriceHistoryDto? CurrentPrice { get; set; }
        
        /// <summary>
        /// Starts true so the first render shows MudTable's loading indicator, with no row and no
        /// warning, until the parent passes false.
        /// </summary>
        [Parameter]
        public bool Loading { get; set; } = true;

        /// <summary>
        /// True when CurrentPrice was null at the last parameter update; the Items and PagerContent
        /// branches both read it, so they make the same decision.
        /// </summary>
        private bool _noResults;

        [CascadingParameter]
        public required MudBlazor.MudTheme Theme { get; set; }

        private CultureInfo _cultureInfo = new CultureInfo("en-AU");

        protected override void OnParametersSet()
        {
            // This is recomputed on every parameter update, not once at initialisation, because
            // the parent can supply a record later or replace it with null.
            _noResults = CurrentPrice == null;

            base.OnParametersSet();
        }

        //MarketTable
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // The wrapper centres the table and gives it the container height minus a fixed 120
            // pixels, with a 230-pixel floor so the table area stays visible in short containers.
            __builder.AddAttribute(1, "style", "height: calc( 100% - 120px ); min-height: 230px; display: flex; align-items: center; justify-content: center");
            __builder.OpenComponent<MudBlazor.MudTable<ProductPriceHistoryDto>>(2);
            __builder.AddComponentParameter(3, "Style", "width: 100%");
            __builder.AddComponentParameter(4, "Elevation", 0);
            // Items is a one-element array only when a record exists and loading has finished;
            // otherwise it is empty. For example, if CurrentPrice is set but Loading is true, the
            // list is empty, so no row appears beside the loading indicator. The null-forgiving
            // operator relies on _noResults being false, which happens only when CurrentPrice was
            // non-null in OnParametersSet.
            __builder.AddComponentParameter(5, "Items", !_noResults && !Loading ? new[] { CurrentPrice! } : new ProductPriceHistoryDto[] { });
            __builder.AddComponentParameter(6, "Hover", true);
            // Below the Sm breakpoint, MudTable switches to a stacked layout that shows each cell
            // with its DataLabel, which is why every cell below sets a label matching its header.
            __builder.AddComponentParameter(7, "Breakpoint", MudBlazor.Breakpoint.Sm);
            __builder.AddComponentParameter(8, "Loading", Loading);
            __builder.AddComponentParameter(9, "LoadingProgressColor", MudBlazor.Color.Primary);
            // Header order must match the cell order in RowTemplate, because columns line up by
            // position and not by name.
            __builder.AddAttribute(10, "HeaderContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MudBlazor.MudTh>(11);
                __builder2.AddAttribute(12, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(13, "Last");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(14, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(15);
                __builder2.AddAttribute(16, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(17, "Bid");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(18, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(19);
                __builder2.AddAttribute(20, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(21, "Offer");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(22, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(23);
                __builder2.AddAttribute(24, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(25, "Open");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(26, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(27);
                __builder2.AddAttribute(28, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(29, "High");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(30, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(31);
                __builder2.AddAttribute(32, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(33, "Low");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(34, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(35);
                __builder2.AddAttribute(36, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(37, "Volume");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(38, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTh>(39);
                __builder2.AddAttribute(40, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(41, "Last close");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            // Called once for each entry in Items, so at most one row is drawn. Context is the
            // record itself, and a null field, where the record allows one, renders as an empty
            // cell.
            __builder.AddAttribute(42, "RowTemplate", (RenderFragment<ProductPriceHistoryDto>)((context) => (__builder2) => {
                __builder2.OpenComponent<MudBlazor.MudTd>(43);
                __builder2.AddComponentParameter(44, "DataLabel", "Last");
                __builder2.AddAttribute(45, "ChildContent", (RenderFragment)((__builder3) => {
                    // Values are written with their default string conversion under the current
                    // culture; no rounding or currency formatting is applied here.
                    __builder3.AddContent(46, context.CurrentPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(47, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(48);
                __builder2.AddComponentParameter(49, "DataLabel", "Bid");
                __builder2.AddAttribute(50, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(51, context.BidPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(52, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(53);
                __builder2.AddComponentParameter(54, "DataLabel", "Offer");
                __builder2.AddAttribute(55, "ChildContent", (RenderFragment)((__builder3) => {
                    // The Offer column reads AskPrice, matching the ask side.
                    __builder3.AddContent(56, context.AskPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(57, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(58);
                __builder2.AddComponentParameter(59, "DataLabel", "Open");
                __builder2.AddAttribute(60, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(61, context.OpenPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(62, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(63);
                __builder2.AddComponentParameter(64, "DataLabel", "High");
                __builder2.AddAttribute(65, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(66, context.HighPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(67, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(68);
                __builder2.AddComponentParameter(69, "DataLabel", "Low");
                __builder2.AddAttribute(70, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(71, context.LowPrice);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(72, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(73);
                __builder2.AddComponentParameter(74, "DataLabel", "Volume");
                __builder2.AddAttribute(75, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(76, context.Volume);
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(77, "\r\n            ");
                __builder2.OpenComponent<MudBlazor.MudTd>(78);
                __builder2.AddComponentParameter(79, "DataLabel", "Last close");
                __builder2.AddAttribute(80, "ChildContent", (RenderFragment)((__builder3) => {
                    // The Last close column reads ClosePrice from the same record that supplies
                    // the other columns.
                    __builder3.AddContent(81, context.ClosePrice);
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(82, "PagerContent", (RenderFragment)((__builder2) => {
                // The warning appears only when loading has finished and no record was supplied.
                // With CurrentPrice null and Loading false, the table is empty and the alert
                // shows. With CurrentPrice null and Loading true, the pager stays empty. When a
                // record is present, the alert never shows.
                if (_noResults && !Loading) {
                    __builder2.OpenComponent<AlsalioAlert>(83);
                    __builder2.AddComponentParameter(84, "Severity", MudBlazor.Severity.Warning);
                    __builder2.AddAttribute(85, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.AddContent(86, "Price data is currently unavailable. Please check back later.");
                    }
                    ));
                    __builder2.CloseComponent();
                }
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
