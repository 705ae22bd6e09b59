/*
 * Builds the breadcrumb trail from the current address each time parameters are set, starting with
 * a Home crumb. Addresses under orgs/ or org/ get capitalized crumb texts, while other addresses
 * keep raw segment text. The last crumb is passed to MudBlazor's BreadcrumbItem as disabled, so it
 * is not a link.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.Extensions;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public partial class AlsalioBreadCrumbAuto : ComponentBase
    {
        private List<BreadcrumbItem> _breadCrumbs = new();

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            _breadCrumbs = new List<BreadcrumbItem>();

            // The whole URI is lowercased so the orgs/ and org/ checks ignore case, which is why
            // texts are recapitalized below; segments keep their trailing slash.
            var uri = new Uri(NavigationManager.Uri.ToLower());
            var prefixes = uri.Segments;

            // Example: /orgs/a1 gives segments "/", "orgs/", "a1", so the loop runs once at i = 2,
            // making crumb "A1" as the last crumb; Skip(3) leaves nothing, so its URL argument is
            // an empty string.
            if (prefixes.Length == 3 && prefixes[1].ToLower() == "orgs/")
            {
                // Add Home breadcrumb
                _breadCrumbs.Add(new BreadcrumbItem("Home",
                    NavigationManager.GetOrgUrl("/Home"),
                    false, null));

                // Add other breadcrumbs
                for (int i = 2; i < prefixes.Length; i++)
                {
                    var str = prefixes[i];
                    str = str.TrimEnd('/');
                    // Uppercases the first letter and lowercases the rest, e.g. "reports" becomes
                    // "Reports"; a one-letter or empty segment is just uppercased.
                    if (str.Length > 1)
                    {
                        str = str.Substring(0, 1).ToUpper() + str.Substring(1).ToLower();
                    }
                    else
                    {
                        str = str.ToUpper();
                    }

                    // Compute the combined URL
                    var combinedUrl = string.Join("", prefixes.Skip(3).Take(i + 1)).TrimEnd('/');
                    bool isLast = i >= prefixes.Length - 1;
                    _breadCrumbs.Add(new BreadcrumbItem(str, NavigationManager.GetOrgUrl(combinedUrl), isLast, null));
                }
            }
            else if (prefixes.Length > 3 && prefixes[1].ToLower() == "org/")
            {
                // Add Home breadcrumb
                _breadCrumbs.Add(new BreadcrumbItem("Home",
                    NavigationManager.GetOrgUrl("/Home"),
                    false, null));

                // Add other breadcrumbs
                for (int i = 3; i < prefixes.Length; i++)
                {
                    var str = prefixes[i];
                    str = str.TrimEnd('/');
                    if (str.Length > 1)
                    {
                        str = str.Substring(0, 1).ToUpper() + str.Substring(1).ToLower();
                    }
                    else
                    {
                        str = str.ToUpper();
                    }

                    bool isLast = i >= prefixes.Length - 1;
                    // Index 2, the org segment, is skipped: for /org/a1/reports/sales, i = 3 links
                    // to "reports/", and i = 4 joins two segments from index 3 into
                    // "reports/sales", the last crumb.
                    if (i == 3)
                    { 
                        _breadCrumbs.Add(new BreadcrumbItem(str, NavigationManager.GetOrgUrl(prefixes[3]), isLast, null));
                    }
                    else
                    {
                        // Compute the combined URL
                        var combinedUrl = string.Join("", prefixes.Skip(3).Take(i - 2)).TrimEnd('/');
                        _breadCrumbs.Add(new BreadcrumbItem(str, NavigationManager.GetOrgUrl(combinedUrl), isLast, null));
                    }
                }
            }
            else
            {
                // Default case
                // Add Home breadcrumb
                _breadCrumbs.Add(new BreadcrumbItem("Home", "/", false, null));

                // Add the other breadcrumbs
                for (int i = 1; i < prefixes.Length; i++)
                {
                    var str = prefixes[i];
                    str = str.TrimEnd('/');
                    // This takes segments from the start, including the leading "/", so /a/b links
                    // to /a and then /a/b.
                    var combinedUrl = string.Join("", prefixes.Take(i + 1)).TrimEnd('/');
                    var isLast = i >= prefixes.Length - 1;
                    _breadCrumbs.Add(new BreadcrumbItem(str, NavigationManager.GetOrgUrl(combinedUrl), isLast, null));
                }
            }
        }
    }
}
