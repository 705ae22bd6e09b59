/*
 * Renders a fixed-height dashboard tile that shows a title and then a spinner, a price, a volume
 * figure or a "Not available" message, depending on the parameters. BuildRenderTree nests a Metric
 * wrapper, a MudCard, a MudTooltip and a MudCardContent, and hands the innermost content to
 * BuildTileContent. Loading wins over Price, and Price wins over Volume. Each value branch ends
 * with a last-updated line from BuildLastUpdated, which takes a starting sequence number so that
 * its frames never collide with those around it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Common;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Dashboard;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

/// <summary>
/// Basic widget to render out market price and volume info
/// </summary>
[Authorize]
public class MarketTile : AlsalioControlComponentBase {
	

	/// <summary>
	/// Gets/Sets The Width of the widget
	/// </summary>
	[Parameter]
	public int Width { get; set; }

	/// <summary>
	/// Gets/Sets The Title of the widget
	/// </summary>
	[Parameter, EditorRequired]
	public string Title { get; set; } = string.Empty;


	/// <summary>
	/// Gets/Sets The time the data of the widget was last updated
	/// </summary>
	[Parameter, EditorRequired]
	public DateTime? LastUpdated { get; set; } = null!;

	/// <summary>
	/// Gets/Sets The Price shown by the widget
	/// </summary>
	[Parameter]
	public decimal? Price { get; set; }

	/// <summary>
	/// Gets/Sets The Volume shown by the widget
	/// </summary>
	[Parameter]
	public decimal? Volume { get; set; }

	/// <summary>
	/// Gets/Sets whether the price data of the widget is still loading
	/// </summary>
	[Parameter]
	public bool IsPriceDataLoading { get; set; } = false;

	private string CardColor { get; set; } = string.Empty;

	private string BgColor => Price == null ? "pink" : "lightgreen";

	/// <summary>
	/// Override the AfterRenderAsync event
	/// </summary>
	/// <param name="firstRender"></param>
	/// <returns></returns>
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
	}

	/// <summary>
	/// Renders the tile
	/// </summary>
	/// <param name="builder"></param>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Sequence numbers are fixed literals rather than computed counters, so the renderer's
		// diff can match frames between renders. Width is passed straight through to Metric.
		builder.OpenComponent<Metric>(0);
		builder.AddComponentParameter(1, "Width", Width);
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
		{
			card.OpenComponent<MudCard>(3);
			card.AddComponentParameter(4, "Style", "width: 100%; height: 100px; text-align: center; background-color: var(--mud-palette-primary)");
			card.AddAttribute(5, "ChildContent", (RenderFragment)(tooltip =>
			{
				tooltip.OpenComponent<MudTooltip>(6);
				tooltip.AddComponentParameter(7, "Text", "");
				tooltip.AddComponentParameter(8, "Placement", Placement.Start);
				tooltip.AddComponentParameter(9, "Arrow", true);
				tooltip.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
				{
					content.OpenComponent<MudCardContent>(11);
					content.AddComponentParameter(12, "Style", "width: 100%; padding: 16px 16px 0 16px;");
					// The method group becomes a RenderFragment, so BuildTileContent runs again
					// each time this card content renders and picks up the current parameter
					// values.
					content.AddAttribute(13, "ChildContent", (RenderFragment)BuildTileContent);
					content.CloseComponent();
				}));
				tooltip.CloseComponent();
			}));
			card.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void BuildTileContent(RenderTreeBuilder builder)
	{
		// If Theme is null, the interpolation yields "color: ;", and the text keeps whatever
		// colour it would otherwise inherit.
		var textStyle = $"color: {Theme?.PaletteLight.PrimaryContrastText};";

		builder.OpenComponent<AlsalioText>(14);
		builder.AddComponentParameter(15, "FontWeight", TextFontWeight.Medium);
		builder.AddComponentParameter(16, "style", textStyle);
		builder.AddComponentParameter(17, "Typo", Typo.h6);
		builder.AddComponentParameter(18, "Align", Align.Center);
		builder.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(20, Title)));
		builder.CloseComponent();

		// Loading is checked first, so the spinner replaces any Price or Volume already supplied.
		if (IsPriceDataLoading)
		{
			builder.OpenComponent<MudProgressCircular>(21);
			builder.AddComponentParameter(22, "Indeterminate", true);
			builder.AddComponentParameter(23, "Size", Size.Small);
			builder.AddComponentParameter(24, "Style", "color: white");
			builder.CloseComponent();
		}
		else if (Price.HasValue)
		{
			builder.OpenComponent<AlsalioText>(25);
			builder.AddComponentParameter(26, "FontWeight", TextFontWeight.Bold);
			builder.AddComponentParameter(27, "style", textStyle);
			builder.AddComponentParameter(28, "Typo", Typo.h4);
			builder.AddComponentParameter(29, "Align", Align.Center);
			builder.AddAttribute(30, "ChildContent", (RenderFragment)(text =>
				text.AddContent(31, Price < 0 ? "-$" + Math.Abs(Price.Value).ToString("0.00") : "$" + Price.Value.ToString("0.00"))));
			builder.CloseComponent();
			// Adds a whitespace-only markup frame between the value and the timestamp.
			builder.AddMarkupContent(32, "\r\n                        ");
			// BuildLastUpdated takes sequence numbers 33 through 40, which is why the Volume
			// branch starts at 41.
			BuildLastUpdated(builder, 33);
		}
		else if (Volume.HasValue)
		{
			builder.OpenComponent<AlsalioText>(41);
			builder.AddComponentParameter(42, "FontWeight", TextFontWeight.Bold);
			builder.AddComponentParameter(43, "style", textStyle);
			builder.AddComponentParameter(44, "Typo", Typo.h4);
			builder.AddComponentParameter(45, "Align", Align.Center);
			// The "0" format rounds to a whole number, so 1234.6 shows as "1235". This branch is
			// reached only when Price is null and loading is false.
			builder.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, Volume.Value.ToString("0"))));
			builder.CloseComponent();
			builder.AddMarkupContent(48, "\r\n                        ");
			// This call takes 49 through 56, so the fallback branch starts at 57.
			BuildLastUpdated(builder, 49);
		}
		else
		{
			// This branch is reached when nothing is loading and both Price and Volume are null.
			builder.OpenComponent<AlsalioText>(57);
			builder.AddComponentParameter(58, "FontWeight", TextFontWeight.Bold);
			// It uses a smaller body1 font and a small top margin instead of the h4 value style.
			builder.AddComponentParameter(59, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText}; margin-top:5px");
			builder.AddComponentParameter(60, "Typo", Typo.body1);
			builder.AddComponentParameter(61, "Align", Align.Center);
			builder.AddAttribute(62, "ChildContent", (RenderFragment)(text => text.AddContent(63, "Not available")));
			builder.CloseComponent();
		}
	}

	/// <summary>
	/// Writes the timestamp line using the eight sequence numbers from sequence to sequence + 7.
	/// Callers must leave that range free.
	/// </summary>
	private void BuildLastUpdated(RenderTreeBuilder builder, int sequence)
	{
		builder.OpenComponent<AlsalioText>(sequence);
		builder.AddComponentParameter(sequence + 1, "FontWeight", TextFontWeight.Medium);
		builder.AddComponentParameter(sequence + 2, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
		builder.AddComponentParameter(sequence + 3, "Typo", Typo.body2);
		builder.AddComponentParameter(sequence + 4, "Align", Align.Center);
		builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(text =>
		{
			// "hh:mm:ss tt" is a 12-hour clock, so 14:05:09 shows as "02:05:09 PM". The value is
			// not converted to another time zone here. A null LastUpdated renders empty text.
			text.AddContent(sequence + 6, LastUpdated?.ToString("hh:mm:ss tt"));
			// The " UTC" suffix is always appended, even when no time was written before it.
			text.AddContent(sequence + 7, " UTC");
		}));
		builder.CloseComponent();
	}



}
