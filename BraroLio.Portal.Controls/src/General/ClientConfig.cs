/*
 * Holds client-side settings: theme and dark mode, logo URLs, host and org lists, a colour
 * palette, default home options, and the Auth0 organization and connection. Every reference-typed
 * property starts as an empty string, an empty array or a new instance, so it reads as non-null
 * until a setter assigns null.
 */
using MudBlazor;
using BraroLio.Portal.Model.Configurations;

namespace BraroLio.Portal.Controls.General
{
    public class ClientConfig
    {
        public MudTheme Theme { get; set; } = new MudTheme();
        public bool DarkMode { get; set; }
        public string MenuPageLogoWebUrl { get; set; } = string.Empty;
        public string[] Hosts { get; set; } = Array.Empty<string>();
        public string[] Orgs { get; set; } = Array.Empty<string>();
        public string[] ComponentColorPalette { get; set; } = Array.Empty<string>();
        public List<DefaultHomeOption> DefaultHomeOptions { get; set; } = new();
        public string Auth0Org { get; set; } = string.Empty;
        public string Auth0Connection { get; set; } = string.Empty;
        public string PrintHeaderLogoUrl { get; set; } = string.Empty;
    }
}
