/*
 * Renders the market price summary as two rows of four tiles. The first row shows bid, offer, high
 * and low, and the second shows last, volume, open and settle, all read from the optional
 * CurrentPrice parameter. BuildRenderTree hands each row's title and price pairs to RenderTileRow,
 * which nests a grid item, a grid layout and one MarketTile per pair. Every tile also gets the
 * shared trading time and the Loading flag. A null CurrentPrice therefore gives null prices and a
 * null time to all eight tiles rather than hiding them.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using System.Globalization;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
   [Authorize]
   public class MarketTiles : AlsalioControlComponentBase
   {
      [Parameter]
      public ProductPriceHistoryDto? CurrentPrice { get; set; }
      /// <summary>
      /// Defaults to true, so the tiles show as loading until a parent passes false.
      /// </summary>
      [Parameter]
      public bool Loading { get; set; } = true;

      private CultureInfo _cultureInfo = new CultureInfo("en-AU");
      private bool _noResults;

      protected override void OnParametersSet()
      {
         _noResults = CurrentPrice == null;
         base.OnParametersSet();
      }

      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
         // Each row sits in its own region because RenderTileRow reuses sequence numbers 0 to 5 on
         // every call. The regions give each call a separate sequence scope, so the renderer's
         // diff can tell the two rows apart.
         builder.OpenRegion(0);
         RenderTileRow(builder,
            ("Bid", CurrentPrice?.BidPrice),
            ("Offer", CurrentPrice?.AskPrice),
            ("High", CurrentPrice?.HighPrice),
            ("Low", CurrentPrice?.LowPrice));
         builder.CloseRegion();
         builder.AddMarkupContent(1, "\r\n");
         builder.OpenRegion(2);
         RenderTileRow(builder,
            ("Last", CurrentPrice?.CurrentPrice),
            ("Volume", CurrentPrice?.Volume),
            ("Open", CurrentPrice?.OpenPrice),
            ("Settle", CurrentPrice?.ClosePrice));
         builder.CloseRegion();
      }

      /// <summary>
      /// Tiles arrive as a params array of title and nullable price pairs. Each call here passes
      /// four pairs, which become four MarketTile components in the same order.
      /// </summary>
      private void RenderTileRow(RenderTreeBuilder builder, params (string Title, decimal? Price)[] tiles)
      {
         builder.OpenComponent<AlsalioGridItem>(0);
         builder.AddComponentParameter(1, "xs", 12);
         builder.AddComponentParameter(2, "sm", 12);
         builder.AddComponentParameter(3, "md", 12);
         builder.AddComponentParameter(4, "lg", 6);
         builder.AddAttribute(5, "ChildContent", (RenderFragment)(layout =>
         {
            layout.OpenComponent<AlsalioGridLayout>(0);
            layout.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
            {
               for (var i = 0; i < tiles.Length; i++)
               {
                  // Copying the element into a per-iteration local matters because the cell
                  // fragment runs later, when the tree is built. A lambda reading tiles[i] would
                  // see i after the loop had ended, equal to tiles.Length.
                  var tile = tiles[i];
                  // Whitespace markup goes only between tiles, so four tiles get three separators.
                  if (i > 0)
                  {
                     items.AddMarkupContent(0, "\r\n        ");
                  }
                  items.OpenComponent<AlsalioGridItem>(1);
                  items.AddComponentParameter(2, "xs", 6);
                  items.AddComponentParameter(3, "sm", 3);
                  items.AddAttribute(4, "ChildContent", (RenderFragment)(cell =>
                  {
                     cell.OpenComponent<MarketTile>(0);
                     cell.AddComponentParameter(1, "Title", tile.Title);
                     cell.AddComponentParameter(2, "Price", tile.Price);
                     // The time comes from CurrentPrice rather than from the tile pair, so every
                     // tile in both rows shows the same update time.
                     cell.AddComponentParameter(3, "LastUpdated", CurrentPrice?.TradingDateTime);
                     cell.AddComponentParameter(4, "IsPriceDataLoading", Loading);
                     cell.CloseComponent();
                  }));
                  items.CloseComponent();
               }
            }));
            layout.CloseComponent();
         }));
         builder.CloseComponent();
      }
   }
}
