/*
 * Query request for market summaries that adds market fields to QueryRequest. Here
 * MarketDepthSupport is nullable, unlike ExtendedDailyPriceSupport, so it can be left unset.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class MarketSummaryQueryDto : QueryRequest
    {
        public int MarketId { get; set; }

        public string MarketCode { get; set; }

        public string MarketDescription { get; set; }

        public int CalendarId { get; set; }

        public string IconUrl { get; set; }

        public bool ExtendedDailyPriceSupport { get; set; }

        public bool? MarketDepthSupport { get; set; }

        public string ConnectorType { get; set; }

        public virtual ICollection<Product> Products { get; set; } = new List<Product>();

    }
}
