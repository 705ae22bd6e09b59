/*
 * A request to check access to a resource, optionally scoped by organisation code, customer,
 * account, date range and account list.
 */
namespace BraroLio.Portal.Model.Models.DataServices
{
	public record SecurityRequest(string Resource)
	{
		public string OrgCode { get; set; } = string.Empty;

		public string Customer { get; set; }

		public string Account { get; set; }

		public DateRange DateRange { get; set; }

		public List<string> AccountList { get; set; } = [];
	}
}
