/*
 * Input for editing an existing market identified by MarketId. It carries replacement field values
 * plus calendar days and product codes.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class MarketDataUpdateDto
    {
        public int MarketId { get; set; }

        public string MarketCode { get; set; }

        public string MarketDescription { get; set; }

        public int CalendarId { get; set; }

        public string IconUrl { get; set; }

        public bool ExtendedDailyPriceSupport { get; set; }

        public bool MarketDepthSupport { get; set; }

        public string ConnectorType { get; set; }

        public string TimeZoneRegion { get; set; }
        /// <summary>
        /// Both lists start empty rather than null, so an update that omits them still yields
        /// usable collections.
        /// </summary>
        public List<DateTime> CalendarDays { get; set; } = new List<DateTime>();

        public List<string> ProductCodes { get; set; } = new List<string>();

    }
}
