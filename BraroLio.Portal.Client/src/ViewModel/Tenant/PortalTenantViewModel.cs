/*
 * Holds one tenant's look: the MudBlazor theme, the starting app state, and the colors and logo
 * URLs used on the landing and menu pages.
 */
using MudBlazor;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.ViewModel.Tenant;

public class PortalTenantViewModel
{
    public string Tenant { get; set; }
    public MudTheme Theme { get; set; } = new();
    /// <summary>
    /// Each instance starts with its own AppState that already has a chart color sequence, so
    /// charts have colors even before tenant settings are applied.
    /// </summary>
    public AppState InitialAppState { get; set; } = new()
    {
        ChartColorWay = new() { "#00B2B9", "#F37029", "#007CB7", "#ffd41eff", "#b368e7ff", "#05c1ffff", "#356478ff", "#c1ee40ff", "#ff5e00ff" }
    };

    public string LandingPageAppBarBackgroundColor { get; set; }
    public string LandingPageLoginButtonBackgroundColor { get; set; }
    public string LandingPageLogoWebUrl { get; set; }
    public string MenuPageLogoWebUrl { get; set; }
}
