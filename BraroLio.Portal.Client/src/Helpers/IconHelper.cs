using MudBlazor;

namespace BraroLio.Portal.Client.Helpers;

/// <summary>
/// Icons for event levels.
/// </summary>
public static class IconHelper
{
	/// <summary>
	/// The icon and its colour for an event's level (Information, Warning, Error, Critical...);
	/// an unknown or empty level gets a neutral dot.
	/// </summary>
	public static (string Icon, Color Color) GetIcon(string? level)
	{
		return level?.Trim().ToLowerInvariant() switch
		{
			"information" or "info" => (Icons.Material.Filled.Info, Color.Info),
			"warning" or "warn" => (Icons.Material.Filled.Warning, Color.Warning),
			"error" => (Icons.Material.Filled.Error, Color.Error),
			"critical" or "fatal" => (Icons.Material.Filled.Report, Color.Error),
			"debug" or "trace" or "verbose" => (Icons.Material.Filled.BugReport, Color.Default),
			_ => (Icons.Material.Filled.Circle, Color.Default)
		};
	}
}
