using MudBlazor;
using MudBlazor.Utilities;

namespace BraroLio.Portal.Controls.General
{
    /// <summary>
    /// Tenant configuration of the portal: picks the tenant entry for an org or host and turns it
    /// into the client configuration (theme, logos, orgs, sign-in settings).
    /// </summary>
    public class Configuration
    {
        private readonly AlsalioPortalService _parent;
        private readonly TenantConfig _tenantConfig;

        public Configuration(AlsalioPortalService parent, TenantConfig tenantConfig)
        {
            _parent = parent;
            _tenantConfig = tenantConfig;
        }

        /// <summary>
        /// The tenant entry listing the org, else the one listing the host, else the default.
        /// </summary>
        public ClientConfig ClientConfig(string org, string host)
        {
            var item = _tenantConfig.TenantList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(org) && t.Orgs.Contains(org, StringComparer.OrdinalIgnoreCase))
                       ?? _tenantConfig.TenantList.FirstOrDefault(t => t.Hosts.Contains(host, StringComparer.OrdinalIgnoreCase))
                       ?? _tenantConfig.Default;

            var theme = new MudTheme();
            CopyPalette(item.PaletteLight, theme.PaletteLight);
            CopyPalette(item.PaletteDark, theme.PaletteDark);
            if (item.Typography != null)
            {
                theme.Typography = item.Typography;
            }

            return new ClientConfig
            {
                Theme = theme,
                DarkMode = item.DarkNode ?? false,
                MenuPageLogoWebUrl = item.MenuPageLogoWebUrl ?? string.Empty,
                PrintHeaderLogoUrl = item.PrintHeaderLogoUrl ?? string.Empty,
                Hosts = item.Hosts,
                Orgs = item.Orgs,
                ComponentColorPalette = item.ComponentColorPalette,
                DefaultHomeOptions = item.DefaultHomeOptions,
                Auth0Org = item.Auth0Org,
                Auth0Connection = item.Auth0Connection
            };
        }

        /// <summary>
        /// Sets each colour the tenant gives onto the palette colour of the same name (case aside:
        /// the tenant's AppBarBackground is the palette's AppbarBackground).
        /// </summary>
        private static void CopyPalette(TenantConfig.TenantPalette? source, Palette target)
        {
            if (source == null) return;
            foreach (var property in typeof(TenantConfig.TenantPalette).GetProperties())
            {
                var value = property.GetValue(source) as string;
                var targetProperty = target.GetType().GetProperty(property.Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (!string.IsNullOrWhiteSpace(value) && targetProperty?.PropertyType == typeof(MudColor))
                {
                    targetProperty.SetValue(target, new MudColor(value));
                }
            }
        }
    }
}
