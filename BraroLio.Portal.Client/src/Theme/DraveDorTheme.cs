/*
 * MudBlazor theme whose constructor fills in the light palette and typography. Each base colour is
 * given explicit Lighten and Darken companions. The app bar and drawer get their own background,
 * text and icon colours. Typography sets a default font stack and an H3 heading style. PaletteDark
 * is not set here, so it keeps whatever MudTheme supplies.
 */
using MudBlazor;
using MudBlazor.Utilities;

namespace BraroLio.Portal.Client.Theme;

public class DraveDorTheme : MudTheme
{
	/// <summary>
	/// An obsolete constructor makes any code that creates this theme compile with a warning.
	/// </summary>
	[Obsolete]
	public DraveDorTheme()
	{
		PaletteLight = new PaletteLight()
		{
			Primary                       = "#42A9A1",
			PrimaryLighten                = "#79C3BD",
			PrimaryDarken                 = "#264755",
			Secondary                     = "#80869E",
			SecondaryLighten              = "#C0C3CE",
			SecondaryDarken               = "#2C365D",
			Tertiary                      = "#71F1D5",
			TertiaryLighten               = "#CAFAEF",
			TertiaryDarken                = "#4EEECA",
			Info                          = "#66DAFF",
			InfoLighten                   = "#B2ECFF",
			InfoDarken                    = "#00C1FF",
			Success                       = "#DAF58D",
			SuccessLighten                = "#ECFAC6",
			SuccessDarken                 = "#C1EE41",
			Warning                       = "#FFE578",
			WarningLighten                = "#FFF2BB",
			WarningDarken                 = "#FFD41E",
			Error                         = "#EF4036",
			ErrorLighten                  = "#F47871",
			ErrorDarken                   = "#BD180F",
			Dark                          = "#27272F",
			DarkLighten                   = "#383843",
			DarkDarken                    = "#17171C",
			AppbarBackground              = "#2C365D",
			DrawerBackground              = "#262526",
			DrawerText                    = "#FFFFFF",
			DrawerIcon                    = "#FFFFFF",
			Divider                       = "#E0E0E0FF"
		};
		// The browser tries the fonts in order and ends with the generic sans-serif family. H3 is
		// 24px bold with line height 1.25, so each line is 30px high, and its letters are drawn
		// slightly closer together.
		Typography = new Typography
		{
			Default = new Default
			{
				FontFamily = new[] { "Open Sans", "Helvetica", "Arial", "sans-serif"}
			},
			H3 = new H3
			{
				FontSize = "24px",
				FontWeight = 700,
				LineHeight = 1.25,
				LetterSpacing = "-0.03em",
			}
		};
	}
}
