using System;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;

namespace BraroLio.Taldaza.FrontEnd.Pages
{
	public class TimelineModel
	{
		public DateOnly Date { get; set; }
		/// <summary>
		/// Starts as an empty string, not null, so it is safe to use before being set.
		/// </summary>
		public string Title { get; set; } = string.Empty;
		/// <summary>
		/// This is the MudBlazor theme color, and it stays Info unless set.
		/// </summary>
		public Color Color { get; set; } = Color.Info;

		public string RelativePath { get; set; } = string.Empty;
	}
}
