/*
 * Renders the transaction grid under bUnit with MudBlazor services and checks two interactions.
 * Choosing Amount in the Add Filter menu must open a range-entry dialog, and clicking the Date
 * header must order rows oldest first. Menus and dialogs appear inside their own providers rather
 * than in the grid's markup, so those providers are rendered beside the grid and searched instead
 * of it.
 */
using Bunit;
using MudBlazor;
using MudBlazor.Services;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.ViewModels.Finance;

namespace BraroLio.Tests.Controls;

/// <summary>The transaction grid's Add Filter menu, as an account's finance tab shows it.</summary>
public class TransactionGridTests
{
    [Fact]
    public async Task AddFilterMenu_Amount_OpensTheRangeDialog()
    {
        await using var ctx = new BunitContext();
        // Loose mode makes MudBlazor's JavaScript calls return defaults instead of failing the
        // render.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        var dialogs = ctx.Render<MudDialogProvider>();
        var popovers = ctx.Render<MudPopoverProvider>();
        var cut = ctx.Render<AlsalioTransactionGrid>(p => p.Add(g => g.Items, []).Add(g => g.OrgCode, "demo"));

        cut.FindAll("button").First(b => b.TextContent.Contains("Add Filter")).Click();
        // The menu items live in the popover provider, so they are searched there;
        // WaitForAssertion retries until the popover has opened.
        popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").First(i => i.TextContent.Contains("Amount")).Click());

        // The dialog text is looked for in the dialog provider's markup, because the grid's own
        // markup never contains it.
        dialogs.WaitForAssertion(() => Assert.Contains("Enter Range", dialogs.Markup));
    }

    [Fact]
    public async Task DateColumn_Sort_OrdersRowsByDate()
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        ctx.Render<MudPopoverProvider>();
        List<TransactionViewModel> items =
        [
            new() { Date = new DateTime(2024, 3, 5), Description = "March invoice" },
            new() { Date = new DateTime(2024, 2, 10), Description = "February invoice" },
        ];
        var cut = ctx.Render<AlsalioTransactionGrid>(p => p.Add(g => g.Items, items).Add(g => g.OrgCode, "demo"));

        cut.FindAll("th").First(h => h.TextContent.Trim() == "Date").QuerySelector(".sortable-column-header")!.Click();

        // Only cells ending in -2024 are date cells. After one click, February comes before March
        // even though March was supplied first, which shows an ascending sort.
        cut.WaitForAssertion(() => Assert.Equal(["10-Feb-2024", "05-Mar-2024"],
            cut.FindAll("tbody td").Select(td => td.TextContent.Trim()).Where(text => text.EndsWith("-2024"))));
    }
}
