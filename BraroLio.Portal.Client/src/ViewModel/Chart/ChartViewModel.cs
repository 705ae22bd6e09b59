/*
 * Bundles a Plotly chart's traces, config, layout and component reference with a title and
 * table-style columns and rows.
 */
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using System.Collections.Generic;

namespace BraroLio.Portal.Client.ViewModel.Chart;
public class ChartViewModel
{
	public IList<ITrace> Data { get; set; }
	public PlotlyChart ChartRef { get; set; }
	public Config Config { get; set; }
	public Layout Layout { get; set; }
	public string MinHeight { get; set; }
	public string Title { get; set; }
	public List<string> Columns { get; set; }
	public List<List<string>> Rows { get; set; }
	/// <summary>
	/// This static list is shared by every instance, so changing its contents affects all charts.
	/// </summary>
	public static readonly List<object> Colorway = new()
	{
		"#42A9A1",
		"#71F1D5",
		"#80869E",
		"#66DAFF",
		"#DAF58D",
		"#FFE578",
		"#EF4036",
		"#383843"
	};
}
