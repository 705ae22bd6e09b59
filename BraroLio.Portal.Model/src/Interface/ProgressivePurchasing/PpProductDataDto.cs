/*
 * Carries a full product view: identity, scheme, market and region, unit, a DateOnly availability
 * window, two integer trading settings, an active flag, status, an optional period type, an icon
 * and the product's periods.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
	

    /// <summary>
    /// A PpProductDataDto class for printing, listing, creating and editing situation
    /// </summary>
    public class PpProductDataDto
	{
		public int ProductId { get; set; }
		public string ProductCode { get; set; }

		public string ProductName { get; set; }

		public string Scheme { get; set; }

		public virtual MarketDataDto Market { get; set; }
		public string Region { get; set; }

		public string Unit { get; set; }

		public DateOnly AvailableFrom { get; set; }

		public DateOnly AvailableTo { get; set; }

		public int TradingStartDate { get; set; }
		public int TradingEndDays { get; set; }
		public bool Active { get; set; }

		public PPStatusEnum ProductStatus { get; set; }

        public ProductPeriodEnum? ProductDatePeriod { get; set; }
		

		public string IconUrl { get; set; }

		/// <summary>
		/// Starts as an empty list, so a product built without periods iterates as empty rather
		/// than throwing on null.
		/// </summary>
		public List<PpProductPeriodDataDto> ProductPeriods { get; set; } = new List<PpProductPeriodDataDto>();
	}
}
