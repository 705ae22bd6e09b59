/*
 * An empty abstract base for dashboard payloads. The JsonPolymorphic and JsonDerivedType
 * attributes make System.Text.Json write a derived type's own properties when it is serialized as
 * this base, so each new subclass must be registered here.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.Dashboards
{
	[JsonPolymorphic]
	[JsonDerivedType(typeof(CostBreakdownChartData))]
	[JsonDerivedType(typeof(DailyConsumptionChartData))]
	[JsonDerivedType(typeof(MonthlyBilledChartData))]
	[JsonDerivedType(typeof(MonthlyConsumptionsChartData))]
	[JsonDerivedType(typeof(DailyMeterReadData))]
	[JsonDerivedType(typeof(RawMeterReadData))]
	public abstract class BaseDashboardModel
	{

	}
}
