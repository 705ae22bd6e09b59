using System;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// A PpProductQueryDto class for query request class from controller
    /// </summary>
    public class PpProductQueryDto : QueryRequest
	{
		/// <summary>
		/// Optional bounds for the product query; the validator for this query has no rules.
		/// </summary>
		public DateTime? AvailableFrom { get; set; }
		public DateTime? AvailableTo { get; set; }
    }
}
