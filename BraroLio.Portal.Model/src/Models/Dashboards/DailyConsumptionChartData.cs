/*
 * A daily consumption chart payload: one time axis list plus seven decimal series lists, none of
 * them initialised, so each is null until assigned.
 */
namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class DailyConsumptionChartData : BaseDashboardModel
	{
		public List<DateTime> TimeList { get; set; }

		public List<decimal> Actual { get; set; }

		public List<decimal> Final { get; set; }

		public List<decimal> Substituted { get; set; }

		public List<decimal> LastYear { get; set; }

		public List<decimal> Missing { get; set; }

		public List<decimal> Estimated { get; set; }

		public List<decimal> Projected { get; set; }
	}
}
