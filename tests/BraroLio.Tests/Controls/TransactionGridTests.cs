using Bunit;
using MudBlazor;
using MudBlazor.Services;
using BraroLio.Portal.Controls;

namespace BraroLio.Tests.Controls;

/// <summary>The transaction grid's Add Filter menu, as an account's finance tab shows it.</summary>
public class TransactionGridTests
{
    [Fact]
    public async Task AddFilterMenu_Amount_OpensTheRangeDialog()
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        var dialogs = ctx.Render<MudDialogProvider>();
        var popovers = ctx.Render<MudPopoverProvider>();
        var cut = ctx.Render<AlsalioTransactionGrid>(p => p.Add(g => g.Items, []).Add(g => g.OrgCode, "demo"));

        cut.FindAll("button").First(b => b.TextContent.Contains("Add Filter")).Click();
        popovers.WaitForAssertion(() => popovers.FindAll(".mud-list-item").First(i => i.TextContent.Contains("Amount")).Click());

        dialogs.WaitForAssertion(() => Assert.Contains("Enter Range", dialogs.Markup));
    }
}
