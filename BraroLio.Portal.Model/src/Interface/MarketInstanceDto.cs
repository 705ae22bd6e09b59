/*
 * Market instance view whose MarketDepthSupport is nullable, so an unknown depth-support value can
 * be kept apart from false. Products starts empty.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
	public class MarketInstanceDto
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
