using MudBlazor;

namespace BraroLio.Portal.Client.Theme;

/// <summary>
/// The portal's theme until the tenant's configuration supplies one (MainLayout replaces it with
/// the client configuration's theme): the portal colours on MudBlazor's defaults.
/// </summary>
public class DefaultMudTheme : MudTheme
{
	public DefaultMudTheme()
	{
		PaletteLight = new PaletteLight()
		{
			Primary          = "#007CB7",
			Secondary        = "#00B2B9",
			Tertiary         = "#F37029",
			Warning          = "#FFD41E",
			AppbarBackground = "#103C54",
			DrawerBackground = "#FFFFFF",
			DrawerText       = "#103C54",
			DrawerIcon       = "#103C54"
		};
	}
}
