/*
 * Input for creating a market: descriptive fields and support flags, plus calendar days and
 * product codes. Both lists start empty, so callers can add to them without null checks.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
    public class MarketDataCreateDto
    {
        public bool ExtendedDailyPriceSupport { get; set; }

        public bool MarketDepthSupport { get; set; }

        public string TimeZoneRegion { get; set; }

        public string MarketCode { get; set; } = string.Empty;

        public string MarketDescription { get; set; } = string.Empty;
        
        public string IconUrl { get; set; } = string.Empty;

        public string ConnectorType { get; set; } = string.Empty;

        public List<DateTime> CalendarDays { get; set; } = new List<DateTime>();

        public List<string> ProductCodes { get; set; } = new List<string>();

    }
}
