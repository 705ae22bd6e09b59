/*
 * Keeps separate Plotly trace lists for consumption, peak, off-peak and shoulder, and for overall,
 * peak and off-peak demand, so each series can be plotted on its own.
 */
using Plotly.Blazor;
using System.Collections.Generic;

namespace BraroLio.Portal.Client.ViewModel.Chart;
public class MultiChartDataModel
{
	public IList<ITrace> ConsumptionChartData { get; set; }
	public IList<ITrace> PeakChartData { get; set; }
	public IList<ITrace> OffPeakChartData { get; set; }
	public IList<ITrace> ShoulderChartData { get; set; }
	public IList<ITrace> DemandChartData { get; set; }
	public IList<ITrace> PeakDemandChartData { get; set; }
	public IList<ITrace> OffPeakDemandChartData { get; set; }
}
