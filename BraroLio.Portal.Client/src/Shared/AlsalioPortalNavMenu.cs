using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using MudBlazor;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Shared;

/// <summary>
/// The layout's left navigation: a link to each of the organisation's screens the signed-in user
/// may read, and the portal administration screens (/Orgs/...) for a portal administrator.
/// </summary>
[Authorize]
public class AlsalioPortalNavMenu : ComponentBase
{
    /// <summary>
    /// Permission defaults to Read. An entry names another permission only when its page needs
    /// more, as Payments needs ReadWrite.
    /// </summary>
    private sealed record MenuEntry(string Title, string Icon, string Path, string Resource, Permission Permission = Permission.Read);

    /// <summary>Organisation screens: path under /Org/{org}/, and the resource and permission their page checks.</summary>
    private static readonly MenuEntry[] OrgEntries =
    [
        new("Home", Icons.Material.Filled.Home, "Home", ResourceName.Org.OrgHome),
        new("Accounts", Icons.Material.Filled.AccountBalance, "Accounts", ResourceName.Org.OrgAccount),
        new("Sites", Icons.Material.Filled.LocationOn, "Sites", ResourceName.Org.OrgSite),
        new("Usage", Icons.Material.Filled.ShowChart, "Usage", ResourceName.Org.OrgUsage),
        new("Finance", Icons.Material.Filled.AttachMoney, "Finance", ResourceName.Org.OrgFinance),
        new("Statements", Icons.Material.Filled.RequestQuote, "Finance/Statements", ResourceName.Org.OrgFinance),
        new("Payments", Icons.Material.Filled.Payment, "Finance/Payments", ResourceName.Org.OrgFinance, Permission.ReadWrite),
        new("Labels", Icons.Material.Filled.Label, "Labels/Account", ResourceName.Org.OrgLabel),
        new("Reports", Icons.Material.Filled.Assessment, "Report/AgedDebt", ResourceName.Org.OrgReport),
        new("Users", Icons.Material.Filled.Person, "Users", ResourceName.Org.OrgUser),
        new("Invitations", Icons.Material.Filled.MailOutline, "Invitations", ResourceName.Org.OrgInvitation),
        new("Groups", Icons.Material.Filled.Group, "Groups", ResourceName.Org.OrgGroup),
        new("Resources", Icons.Material.Filled.Security, "Resources", ResourceName.Org.OrgParent),
        new("Events", Icons.Material.Filled.EventNote, "Events", ResourceName.Core.CoreEvent),
        new("Progressive purchasing", Icons.Material.Filled.ShoppingCart, "ProgressivePurchase/Home", ResourceName.Org.OrgPpHome),
        new("Taldaza", Icons.Material.Filled.ReceiptLong, "TALDAZA/Home", ResourceName.Org.TALDAZA),
        new("Taldaza distributors", Icons.Material.Filled.ElectricalServices, "Taldaza/Distributors", ResourceName.Org.TaldazaDistributor),
        new("Taldaza files", Icons.Material.Filled.UploadFile, "Taldaza/Files", ResourceName.Org.TALDAZA),
        new("Taldaza invoices", Icons.Material.Filled.Receipt, "Taldaza/Invoices", ResourceName.Org.TaldazaInvoice),
        new("Taldaza disputes", Icons.Material.Filled.Gavel, "Taldaza/Disputes", ResourceName.Org.TaldazaDispute),
        new("Taldaza remittance", Icons.Material.Filled.Payments, "Taldaza/RemittanceSummary", ResourceName.Org.TaldazaRemittance),
        new("Taldaza reconciliation", Icons.Material.Filled.CompareArrows, "Taldaza/Reconciliation", ResourceName.Org.TALDAZA),
        new("Settlements", Icons.Material.Filled.Balance, "settlements", ResourceName.Org.OrgSettlements),
        new("Settlement exports", Icons.Material.Filled.FileDownload, "settlements/Exports", ResourceName.Org.OrgSettlementExport),
        new("Settlement contracts", Icons.Material.Filled.Description, "settlements/Contracts", ResourceName.Org.OrgSettlements),
    ];

    /// <summary>Portal administration screens, shown to a portal administrator only.</summary>
    private static readonly MenuEntry[] AdminEntries =
    [
        new("Organisations", Icons.Material.Filled.Business, "/Orgs/Orgs", ResourceName.Core.CoreOrg),
        new("Portal events", Icons.Material.Filled.EventNote, "/Orgs/Events", ResourceName.Core.CoreEvent),
        new("Markets", Icons.Material.Filled.Storefront, "/Orgs/Markets", ResourceName.Core.CoreMarket),
        new("Products", Icons.Material.Filled.Inventory, "/Orgs/Products", ResourceName.Core.CoreProduct),
        new("Replication", Icons.Material.Filled.Sync, "/Orgs/Replication", ResourceName.Core.CoreReplication),
    ];

    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }

    private List<MenuEntry> _orgLinks = [];
    private bool _isPortalAdmin;
    private string _org = string.Empty;

    protected override async Task OnParametersSetAsync()
    {
        var orgService = OrgServiceProvider == null ? null : await OrgServiceProvider;
        var user = orgService?.UserDataDto;
        _org = orgService?.Org ?? string.Empty;
        // The admin links depend only on a valid user with IsSystemAdmin, not on IsActive or on a
        // current org.
        _isPortalAdmin = user is { InvalidUser: false, IsSystemAdmin: true };

        var links = new List<MenuEntry>();
        // Org links need a valid, active user and a current org; otherwise the list stays empty.
        if (orgService != null && user is { InvalidUser: false, IsActive: true } && !string.IsNullOrEmpty(_org))
        {
            // Entries are checked one at a time in array order, so the menu keeps that order. Each
            // parameter set makes one awaited access check per entry.
            foreach (var entry in OrgEntries)
            {
                if (await orgService.AllowedAccess(entry.Resource, entry.Permission))
                    links.Add(entry);
            }
        }
        // Assigned once, after all checks, so a render during the awaits shows the previous list
        // and never a partial one.
        _orgLinks = links;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNavMenu>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(menu =>
        {
            foreach (var entry in _orgLinks)
            {
                menu.OpenComponent<MudNavLink>(2);
                // Paths double as keys and must be unique within each list, since Blazor throws on
                // duplicate keys.
                menu.SetKey(entry.Path);
                // Org paths are relative. For example, org "abc" and "Finance/Statements" give
                // "/Org/abc/Finance/Statements".
                menu.AddComponentParameter(3, "Href", $"/Org/{_org}/{entry.Path}");
                menu.AddComponentParameter(4, "Icon", entry.Icon);
                // Prefix match keeps a link highlighted on its sub-pages. "Finance" stays
                // highlighted on "Finance/Statements", so both links light up there.
                menu.AddComponentParameter(5, "Match", NavLinkMatch.Prefix);
                menu.AddComponentParameter(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, entry.Title)));
                menu.CloseComponent();
            }

            if (_isPortalAdmin)
            {
                menu.OpenComponent<MudDivider>(8);
                menu.CloseComponent();
                foreach (var entry in AdminEntries)
                {
                    menu.OpenComponent<MudNavLink>(9);
                    menu.SetKey(entry.Path);
                    // Admin paths are already absolute and not under any org.
                    menu.AddComponentParameter(10, "Href", entry.Path);
                    menu.AddComponentParameter(11, "Icon", entry.Icon);
                    menu.AddComponentParameter(12, "Match", NavLinkMatch.Prefix);
                    menu.AddComponentParameter(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, entry.Title)));
                    menu.CloseComponent();
                }
            }
        }));
        builder.CloseComponent();
    }
}
