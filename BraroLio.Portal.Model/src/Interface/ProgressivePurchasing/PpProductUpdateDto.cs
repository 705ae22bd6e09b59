/*
 * Holds the editable fields of a product as submitted, checked by both product validators; unit
 * and date period travel as strings matched against constants, alongside optional start and end
 * quarter, year and month selections.
 */
using System;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductUpdateDto
    {
        public int MarketId { get; set; }
        /// <summary>
        /// Scheme has no default, so it is null unless supplied; the create validator treats null
        /// as no scheme.
        /// </summary>
        public string Scheme { get; set; }
        public string Region { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string DatePeriod { get; set; } = string.Empty;
        public DateOnly AvailableFrom { get; set; }
        public DateOnly AvailableTo { get; set; }
        public int TradingStartDate { get; set; }

        public int TradingEndDays { get; set; }
        public PPStatusEnum ProductStatusEnum { get; set; }
        public bool Active { get; set; }
        public int? SelectedStartQuarter { get; set; }
        public int? SelectedEndQuarter { get; set; }
        public int? SelectedStartYear { get; set; }
        public int? SelectedEndYear { get; set; }
        public int? SelectedStartMonth { get; set; }
        public int? SelectedEndMonth { get; set; }
        public bool IsSuspendedProduct { get; set; }
        public string IconUrl { get; set; } = string.Empty;

    }
}
