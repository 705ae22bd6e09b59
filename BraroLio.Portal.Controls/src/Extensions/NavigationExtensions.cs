using Microsoft.AspNetCore.Components;
using System.Web;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Controls.Extensions;

/// <summary>
/// Extension methods to make the multi tenant navigation easier.
/// this is a shar service which track multi tenant state, it can provide a default for pages
/// It is harder to NavigateTo items in blazor reliably
/// </summary>
public static class NavigationExtensions
{
    /// <summary>
    /// Process-wide static state shared by every caller. LastOrg remembers the most recent org seen
    /// in a route, so routes can still be built from pages without one.
    /// </summary>
    static public string LastOrg = string.Empty;

    /// <summary>
    /// When set, it replaces "/home" as the landing page. GetOrgUrl and NavigateHome expect it to
    /// begin with '/'.
    /// </summary>
    static public string DefaultHome = string.Empty;

    /// <summary>
    /// routing constant when there's no framing info
    /// </summary>
    public const string UNKNOWN = "unknown";

    /// <summary>
    /// Split a nav route into tenant, org and section
    /// i.e.,
    /// host - backup.portal.mysite.example/org/myorg/settlements
    /// tenant = backup
    /// org - myorg
    /// section - settlements
    /// </summary>
    /// <param name="navigation"></param>
    /// <returns></returns>
    public static (string org, string tenant, string section) Components(this NavigationManager navigation)
    {
        // The whole URI is lowercased first, so org, tenant and section always come back in lower
        // case.
        var uri = new Uri(navigation.Uri.ToLower());    
        // The tenant is the first host label, for example "backup" from
        // "backup.portal.mysite.example". For a bare "localhost" it is "localhost".
        var tenant = RemoveSubdomains(uri.Host);
        var org = GetOrgCode(uri.AbsolutePath);
        var section = GetSectionCode(uri.AbsolutePath, new List<string> { "settlements" });

        return (org, tenant, section);
    }

    /// <summary>
    /// changes the build in hostname slightly to remove subdomains
    /// i.e., wwwbackup.portal... be prepared to override on localhost
    /// </summary>
    /// <param name="host"></param>
    /// <returns></returns>
    public static string RemoveSubdomains(this string host)
    {
        // Keeps everything before the first dot. A host with no dots is returned whole.
        var parts = host.Split('.');
        return parts[0];
    }

    /// <summary>
    /// returns the org code of /org/xyz/abc
    /// returns string.Empty if not a match
    /// </summary>
    /// <param name="section"></param>
    /// <returns></returns>
    public static string GetOrgCode(this string section)
    {
        var parts = section.Split('/');
        // Splitting "/org/myorg/x" gives ["", "org", "myorg", "x"], so the leading empty entry
        // confirms the path is rooted. "/org/" yields an empty org.
        if (parts.Length >= 3 && parts[0] == "" && parts[1] == "org")
        {
            return parts[2];
        }

        return string.Empty;
    }

    /// <summary>
    /// convenience method
    /// </summary>
    /// <param name="nav"></param>
    /// <returns></returns>
    public static string OrgCode(this NavigationManager nav)
    {
        return nav.Components().org;
    }

    /// <summary>
    /// convenience method
    /// </summary>
    /// <param name="nav"></param>
    /// <returns></returns>
    public static string Tenant(this NavigationManager? nav)
    {
        if (nav == null)
        {
            return string.Empty;
        }

        return nav.Components().tenant;
    }

    /// <summary>
    /// Returns section code given list of known sections e.g., "settlements" 
    /// </summary>
    /// <param name="section"></param>
    /// <param name="knownSections"></param>
    /// <returns></returns>
    public static string GetSectionCode(this string section, List<string> knownSections)
    {
        var parts = section.Split('/');

        // The section must be the fourth segment and must be in knownSections, where the
        // comparison is case-sensitive. For "/org/a/settlements/5" the result is "settlements".
        if (parts.Length >= 4 && parts[0] == "" && parts[1] == "org" && !string.IsNullOrWhiteSpace(parts[2]) && !string.IsNullOrWhiteSpace(parts[3]) && knownSections.Contains(parts[3]))
        {
            return parts[3];
        }

        return string.Empty;
    }

    /// <summary>
    /// Use nav manager and configuration control to provide a guess for org, i.e.
    /// Portal.
    /// </summary>
    /// <param name="navigation"></param>
    /// <param name="configuration"></param>
    /// <returns></returns>
    public static bool OrgAvailable(this NavigationManager navigation,  Configuration configuration)
    {
        // normal flow of call parse the host and the FQDN
        // then provide an org name
        var possibleOrg = InferOrgFromHost(navigation, configuration);

        // A blank result and the UNKNOWN marker both count as having no org.
        if (string.IsNullOrWhiteSpace(possibleOrg))
        {
            return false;
        }

        if (possibleOrg == UNKNOWN)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Discovers the organization code as well as the tenant
    /// the portal
    /// </summary>
    /// <param name="navigation"></param>
    /// <param name="tenantConfig"></param>
    /// <returns></returns>
    public static string InferOrgFromHost(this NavigationManager navigation, Configuration tenantConfig)
    {
        var uri = new Uri(navigation.Uri.ToLower());

        var tenant = RemoveSubdomains(uri.Host);
        var org = GetOrgCode(uri.AbsolutePath);

        // if nothing in code, infer from the clients that are defined
        var client = tenantConfig.ClientConfig(org, tenant);

        // The lookup order is: the path org if the client lists it, then the client's first org,
        // then the raw path org, and finally UNKNOWN.
        if (client.Orgs.Contains(org))
        {
            Console.WriteLine("InferOrgFromHost - return org  " + tenant + " " + org);
            return org;
        }

        if (client.Orgs.Length >= 1)
        {
            Console.WriteLine("InferOrgFromHost - return orgs[1]  " + tenant + " " + client.Orgs[0]);
            return client.Orgs[0];
        }

        // we have nothing else to go on, return the org from the path
        if (!string.IsNullOrWhiteSpace(org))
        {
            Console.WriteLine("InferOrgFromHost - return org not null   " + tenant + " " + org);
            return org;
        }


        return UNKNOWN;
    }

    /// <summary>
    /// Any request for an org route can pass in a blank page
    /// and this will get the fully route e.g. if you're in /org/org1/home and you request /rooms
    /// it will produce /org/org1/rooms
    /// </summary>
    /// <param name="navigation"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    public static string GetOrgUrl(this NavigationManager navigation, string page)
    {
        var org = navigation.Components().org;
        // A blank page or "/" resolves to DefaultHome, or to "/home" when DefaultHome is unset.
        if (string.IsNullOrWhiteSpace(page) || page == "/")
        {
            // the default set by main, or if nothing set, use home
            if (string.IsNullOrEmpty(DefaultHome))
            {
                page = "/home";
            }
            else
            {
                page = DefaultHome;
            }
        }

        // A leading slash is added so "rooms" and "/rooms" both yield "/org/x/rooms".
        if (!page.StartsWith("/"))
        {
            page = "/" + page;
        }

        // When the current path carries no org, the last remembered org is used. Otherwise the
        // remembered org is updated as a side effect of building the URL.
        if (string.IsNullOrWhiteSpace(org))
        {
            // we need to try from the history if it's available
            org = LastOrg;
        }
        else
        {
            LastOrg = org;
        }

        return GetOrgUrl(org, page);
    }

    /// <summary>
    /// returns the org portal based on the current org, and a sublink page
    /// Pages start with '/' if they don't we add the '/' in code, 
    /// do not add org in the page string
    /// </summary>
    /// <param name="org"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    public static string GetOrgUrl(string org, string page)
    {
        // If neither an org nor a remembered org exists, the route falls back to
        // "/org/unknown/...".
        if (string.IsNullOrWhiteSpace(org) && string.IsNullOrEmpty(LastOrg))
        {
            org = UNKNOWN;
        }
        else if (string.IsNullOrWhiteSpace(org))
        {
            org = LastOrg;
        }

        return $"/org/{org}{page}";
    }
    
    /// <summary>
    /// Orginary portal global framing nwhere the org code is known  e.g. "/home"
    /// </summary>
    /// <param name="navigation"></param>
    /// <param name="page"></param>
    public static void NavigateToOrgPage(this NavigationManager navigation, string page)
    {
        Console.WriteLine("Nav to OrgPage "+page);
        // Client-side navigation that pushes a history entry without a forced reload.
        navigation.NavigateTo(navigation.GetOrgUrl(page), false, false);
    }

    /// <summary>
    /// Navigates to the org home anyway using the last org as a default
    /// </summary>
    public static void NavigateHome(this NavigationManager navigation)
    {
        if (string.IsNullOrEmpty(DefaultHome))
        {
            NavigateToOrgPage(navigation, "/home");
        }
        else
        {
            NavigateToOrgPage(navigation, DefaultHome);
        }
    }


    public static void NavigateToOrg(this NavigationManager navigation, string newOrg, bool hard = true)
    {
        Console.WriteLine("Nav to Org "+newOrg+DefaultHome);
        if (string.IsNullOrEmpty(DefaultHome))
        {
            // hard defaults to true, which forces a full reload so the whole app picks up the new
            // org.
            navigation.NavigateTo($"/org/{newOrg}/home", hard);
        }
        else
        {
            // DefaultHome may carry its own leading slash, so "/home" and "home" both produce
            // "/org/x/home".
            navigation.NavigateTo($"/org/{newOrg}/{DefaultHome.TrimStart('/')}", hard);
        }
    }

    public static void NavigateErrorPage(this NavigationManager navigation, string message)
    {
        navigation.NavigateTo("/Error/" + message, false, false);
    }

    /// <summary>
    /// Reaches back into the alsalio specific part of the site e.g.,
    /// host/org/myorg/invitation/accept/c54b4ae5-58d0-460d-b558-bb87a34e2b9d
    /// </summary>
    public static void NavigateInvitationAccept(this NavigationManager navigation, string org, string token)
    {
        // Always a full reload.
        navigation.NavigateTo($"/org/{org}/invitation/accept/{token}", true);
    }

    /// <summary>
    /// Redirect to identity client provider
    /// </summary>
    public static void RedirectToSignIn(this NavigationManager? navigationManager)
    {
        navigationManager?.NavigateTo("/authentication/login", false, false);
    }

    /// <summary>
    /// Extract a parameter from the query string after the current URI e.g., /page?id=1
    /// this method would return id=1 if passed "id"
    /// </summary>
    /// <param name="navigationManager"></param>
    /// <param name="parameter"></param>
    /// <returns></returns>
    public static string GetQueryString(this NavigationManager? navigationManager, string parameter)
    {
        var uri = navigationManager?.ToAbsoluteUri(navigationManager.Uri);
        var query = uri?.Query ?? string.Empty;

        var queryParameters = HttpUtility.ParseQueryString(query);
        // Returns an empty string both when the key is absent and when it has no value. With
        // repeated keys, the values come back comma-joined.
        return !queryParameters.AllKeys.Contains(parameter) ? "" : queryParameters[parameter] ?? string.Empty;
    }
}
