/*
 * Renders two matching groups of three market tiles from one price-history record: the first group
 * shows last, bid and offer prices, and the second shows total, bid and offer volumes. Every tile
 * gets the same trading timestamp and the shared Loading flag, so a parent drives all six tiles by
 * setting just CurrentPrice and Loading. When CurrentPrice is null, each value passed down is null
 * through the null-conditional reads, and the tiles show their own empty or loading state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Settlements.FrontEnd.ClientService;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
    [Authorize]
    public class EnvironmentalMarketTiles : AlsalioControlComponentBase
    {
        /// <summary>
        /// Supplies every tile value and may be null before a price has been loaded or when none
        /// exists; each tile then receives null instead of the read throwing.
        /// </summary>
        [Parameter]
        public ProductPriceHistoryDto? CurrentPrice { get; set; }

        /// <summary>
        /// Starts true so the tiles show a loading state on first render until the parent passes
        /// false; it is forwarded unchanged to all six tiles.
        /// </summary>
        [Parameter]
        public bool Loading { get; set; } = true;
        #region Render UI Region
        //EnvironmentalMarketTiles
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The integer arguments are Blazor sequence numbers that the renderer uses to diff one
            // render against the next. Each must stay fixed for its source position and unique
            // within this method, so new elements need new numbers that reuse none of these.
            __builder.OpenComponent<AlsalioGridItem>(0);
            // The outer item passes 12 for xs, sm and md and 6 for lg; the second outer item
            // passes the same values, so the two groups stay matched at every size.
            __builder.AddComponentParameter(1, "xs", 12);
            __builder.AddComponentParameter(2, "sm", 12);
            __builder.AddComponentParameter(3, "md", 12);
            __builder.AddComponentParameter(4, "lg", 6);
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<AlsalioGridLayout>(6);
                __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<AlsalioGridItem>(8);
                    // Each tile item passes 6 for xs and 4 for sm; all six tiles use this same
                    // pair, so the two groups wrap their three tiles the same way.
                    __builder3.AddComponentParameter(9, "xs", 6);
                    __builder3.AddComponentParameter(10, "sm", 4);
                    __builder3.AddAttribute(11, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(12);
                        __builder4.AddComponentParameter(13, "Title", "Last");
                        // The Last tile reads CurrentPrice.CurrentPrice, while the Bid and Offer
                        // tiles below read BidPrice and AskPrice, so Offer maps to the ask side.
                        __builder4.AddComponentParameter(14, "Price", CurrentPrice?.CurrentPrice);
                        // All tiles use TradingDateTime as their last-updated time because they
                        // are all drawn from the same single record.
                        __builder4.AddComponentParameter(15, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(16, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    // Adds only whitespace between sibling grid items and carries no data.
                    __builder3.AddMarkupContent(17, "\r\n        ");
                    __builder3.OpenComponent<AlsalioGridItem>(18);
                    __builder3.AddComponentParameter(19, "xs", 6);
                    __builder3.AddComponentParameter(20, "sm", 4);
                    __builder3.AddAttribute(21, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(22);
                        __builder4.AddComponentParameter(23, "Title", "Bid");
                        __builder4.AddComponentParameter(24, "Price", CurrentPrice?.BidPrice);
                        __builder4.AddComponentParameter(25, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(26, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(27, "\r\n        ");
                    __builder3.OpenComponent<AlsalioGridItem>(28);
                    __builder3.AddComponentParameter(29, "xs", 6);
                    __builder3.AddComponentParameter(30, "sm", 4);
                    __builder3.AddAttribute(31, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(32);
                        __builder4.AddComponentParameter(33, "Title", "Offer");
                        __builder4.AddComponentParameter(34, "Price", CurrentPrice?.AskPrice);
                        __builder4.AddComponentParameter(35, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(36, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(37, "\r\n");
            // The second group mirrors the first in structure and sizing but carries volume
            // figures instead of prices.
            __builder.OpenComponent<AlsalioGridItem>(38);
            __builder.AddComponentParameter(39, "xs", 12);
            __builder.AddComponentParameter(40, "sm", 12);
            __builder.AddComponentParameter(41, "md", 12);
            __builder.AddComponentParameter(42, "lg", 6);
            __builder.AddAttribute(43, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<AlsalioGridLayout>(44);
                __builder2.AddAttribute(45, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<AlsalioGridItem>(46);
                    __builder3.AddComponentParameter(47, "xs", 6);
                    __builder3.AddComponentParameter(48, "sm", 4);
                    __builder3.AddAttribute(49, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(50);
                        __builder4.AddComponentParameter(51, "Title", "Volume");
                        // The volume tiles pass their figure through the Volume parameter instead
                        // of Price, so MarketTile receives a different parameter name for these
                        // three. The renderer rejects a name that MarketTile does not declare
                        // unless that component captures unmatched values, so the name must stay
                        // in step with MarketTile.
                        __builder4.AddComponentParameter(52, "Volume", CurrentPrice?.Volume);
                        __builder4.AddComponentParameter(53, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(54, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(55, "\r\n        ");
                    __builder3.OpenComponent<AlsalioGridItem>(56);
                    __builder3.AddComponentParameter(57, "xs", 6);
                    __builder3.AddComponentParameter(58, "sm", 4);
                    __builder3.AddAttribute(59, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(60);
                        __builder4.AddComponentParameter(61, "Title", "Bid Volume");
                        __builder4.AddComponentParameter(62, "Volume", CurrentPrice?.BidVolume);
                        __builder4.AddComponentParameter(63, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(64, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(65, "\r\n        ");
                    __builder3.OpenComponent<AlsalioGridItem>(66);
                    __builder3.AddComponentParameter(67, "xs", 6);
                    __builder3.AddComponentParameter(68, "sm", 4);
                    __builder3.AddAttribute(69, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MarketTile>(70);
                        __builder4.AddComponentParameter(71, "Title", "Offer Volume");
                        // Offer Volume reads AskVolume, matching the ask side used by the Offer
                        // price tile.
                        __builder4.AddComponentParameter(72, "Volume", CurrentPrice?.AskVolume);
                        __builder4.AddComponentParameter(73, "LastUpdated", CurrentPrice?.TradingDateTime);
                        __builder4.AddComponentParameter(74, "IsPriceDataLoading", Loading);
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #endregion
    }
}
