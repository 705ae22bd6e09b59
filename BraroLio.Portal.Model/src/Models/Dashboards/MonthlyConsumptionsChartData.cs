/*
 * Monthly consumption chart data: a month time axis plus seven decimal series split by usage
 * category. None of the lists are initialised, so consumers get null for any series that was never
 * assigned.
 */
namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class MonthlyConsumptionsChartData : BaseDashboardModel
	{
		public List<DateTime> MonthlyTimeList { get; set; }
		public List<decimal> MonthlyGenerationConsumptions { get; set; }
		public List<decimal> MonthlyPeakConsumptions { get; set; }
		public List<decimal> MonthlyOffPeakConsumptions { get; set; }
		public List<decimal> MonthlyShoulderConsumptions { get; set; }
		public List<decimal> MonthlyFlatConsumptions { get; set; }
		public List<decimal> MonthlyControlledLoadConsumptions { get; set; }
		public List<decimal> MonthlyOtherConsumptions { get; set; }
	}
}
