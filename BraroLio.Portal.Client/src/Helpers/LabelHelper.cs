using System.Globalization;

namespace BraroLio.Portal.Client.Helpers;

/// <summary>
/// Colours for label chips.
/// </summary>
public static class LabelHelper
{
	/// <summary>
	/// Black or white, whichever reads better on <paramref name="backgroundColor"/> ("#RGB",
	/// "#RRGGBB" or "#RRGGBBAA"), by the background's relative luminance. Anything else gets black.
	/// </summary>
	public static string GetContrastingTextColor(string? backgroundColor)
	{
		var hex = backgroundColor?.Trim().TrimStart('#') ?? string.Empty;
		if (hex.Length == 3)
			hex = string.Concat(hex.Select(c => $"{c}{c}"));
		if (hex.Length is not (6 or 8) || !int.TryParse(hex[..6], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
			return "#000000";

		static double Channel(int value)
		{
			var c = value / 255.0;
			return c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
		}

		var luminance = 0.2126 * Channel((rgb >> 16) & 0xFF) + 0.7152 * Channel((rgb >> 8) & 0xFF) + 0.0722 * Channel(rgb & 0xFF);
		// Contrast with white (1.05 / (L + 0.05)) beats contrast with black ((L + 0.05) / 0.05) below L of about 0.179.
		return luminance > 0.179 ? "#000000" : "#FFFFFF";
	}
}
