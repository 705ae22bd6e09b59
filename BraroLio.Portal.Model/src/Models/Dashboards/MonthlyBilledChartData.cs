/*
 * Monthly billed chart data: a month time axis with paid, unpaid and overdue decimal series, all
 * null until set.
 */
namespace BraroLio.Portal.Model.Models.Dashboards
{
	public class MonthlyBilledChartData : BaseDashboardModel
	{
		public List<DateTime> MonthlyBilledTimeList { get; set; }
		public List<decimal> MonthlyBilledPaid { get; set; }
		public List<decimal> MonthlyBilledUnpaid { get; set; }
		public List<decimal> MonthlyBilledOverdue { get; set; }
	}
}
