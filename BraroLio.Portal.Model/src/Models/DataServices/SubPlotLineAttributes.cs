/*
 * Styling for a horizontal or vertical subplot line, defaulting to a red, dotted, half-width,
 * half-opacity line at the top right. The lowercase property names become the JSON keys unless a
 * naming policy applies.
 */
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Model.Models.DataServices
{
	public class SubPlotLineAttributes
	{
		public LineTypes lineTypes { get; set; }
		public string color { get; set; } = "red";
		public string position { get; set; } = "top right";
		public decimal width { get; set; } = 0.5m;
		public string style { get; set; } = "dotted";
		public decimal opacity { get; set; } = 0.5m;
	}

}
