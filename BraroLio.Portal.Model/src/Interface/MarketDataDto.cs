/*
 * Market detail returned to callers, with its calendar and products attached and a two-letter
 * avatar text derived from the market code.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
    public class MarketDataDto
    {
        public int MarketId { get; set; }

        public string MarketCode { get; set; }

        public string MarketDescription { get; set; }

        public int CalendarId { get; set; }

        public string IconUrl { get; set; }

        public bool ExtendedDailyPriceSupport { get; set; }

        public bool MarketDepthSupport { get; set; }

        public string ConnectorType { get; set; }

        public string TimeZoneRegion { get; set; } = string.Empty;

        /// <summary>
        /// Takes the first two characters of MarketCode in invariant upper case, e.g. "abcd" gives
        /// "AB". A one-character code is uppercased whole, and a null or empty code gives an empty
        /// string.
        /// </summary>
        public string AvatarString
        {
            get
            {
                if (string.IsNullOrEmpty(MarketCode) || MarketCode.Length < 2)
                {
                    return MarketCode?.ToUpper(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                }

                return MarketCode[..2].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Starts as a new Calendar, so readers get an object rather than null unless a caller
        /// assigns null.
        /// </summary>
        public virtual Calendar Calendar { get; set; } = new Calendar();

        public virtual ICollection<Product> Products { get; set; } = new List<Product>();
    }
}
