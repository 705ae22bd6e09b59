/*
 * An account row for selection lists, holding its number, name, status, site, address, nullable
 * balance, start and end dates, and labels.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Model.Models.Account
{
	public class AccountSelectItemViewModel
	{
		public string AccountNumber { get; set; }
		public string AccountName { get; set; }
		public string AccountStatus { get; set; }
		public string SiteCode { get; set; }
		public string PhysicalAddress { get; set; }
		public decimal? AccountBalance { get; set; }
		public DateTime ActualStartDate { get; set; }
		public DateTime ActualEndDate { get; set; }
		/// <summary>
		/// Labels starts as an empty list, so callers can add to it without a null check.
		/// </summary>
		public List<LabelItemDto> Labels { get; set; } = [];
	}
}
