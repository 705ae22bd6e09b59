/*
 * Query request for market instances that adds market fields, including support flags and a
 * product list, to QueryRequest.
 */
using BraroLio.Portal.Model.Entities;

using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
  
    public class MarketInstanceDataQueryDto : QueryRequest
    {
        public int MarketId { get; set; }

        public string MarketCode { get; set; }

        public string MarketDescription { get; set; }

        public int CalendarId { get; set; }

        public string IconUrl { get; set; }

        public bool ExtendedDailyPriceSupport { get; set; }

        public bool MarketDepthSupport { get; set; }

        public string ConnectorType { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is never null unless a caller sets it.
        /// </summary>
        public virtual ICollection<Product> Products { get; set; } =  new List<Product>();
    }
}
