/*
 * List-row view of a market, built from Market entities by Select.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
    public class MarketDataItemDto
    {
        public int MarketId { get; set; }

        public string MarketCode { get; set; }

        public string MarketDescription { get; set; }

        public int CalendarId { get; set; }

        public string IconUrl { get; set; }

        public bool ExtendedDailyPriceSupport { get; set; }

        public bool MarketDepthSupport { get; set; }

        /// <summary>
        /// Initialised so callers get an object rather than null even though the projection below
        /// leaves it unset.
        /// </summary>
        public virtual Calendar Calendar { get; set; } = new Calendar();

        public virtual ICollection<Product> Products { get; set; } = new List<Product>();

        /// <summary>
        /// Deferred projection in which nullable support flags on the entity become false when
        /// null. Calendar and Products are not filled, so each row keeps a new empty Calendar and
        /// an empty product list.
        /// </summary>
        public static IQueryable<MarketDataItemDto> Select(IQueryable<Market> source)
        {
            return source.Select(
                v => new MarketDataItemDto
                {
                    MarketId = v.MarketId,
                    MarketCode = v.MarketCode,
                    MarketDescription = v.MarketDescription,
                    CalendarId = v.CalendarId,
                    IconUrl = v.IconUrl,
                    ExtendedDailyPriceSupport = v.ExtendedDailyPriceSupport ?? false,
                    MarketDepthSupport = v.MarketDepthSupport ?? false,
                });
        }
    }
}
