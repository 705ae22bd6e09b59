/*
 * Cost breakdown chart labels and values, held as two lists.
 */
namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class CostBreakdownChartData : BaseDashboardModel
	{
		public List<string> CostBreakdownLabels { get; set; }

		public List<double> CostBreakdownValues { get; set; }
	}
}
