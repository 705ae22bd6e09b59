/*
 * Renders the usage page's account picker with one root account, A1001, marked as having children,
 * opens its tree and expands that root, then checks that the child A1002 from the callback appears
 * in the markup and that the callback was called exactly once, with the root's id 1.
 */
using Bunit;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.ViewModel.Account;
using MudBlazor;
using MudBlazor.Services;

namespace BraroLio.Tests.Client;

/// <summary>The usage page's account tree: its render-tree code hands MudBlazor's tree its data by parameter name.</summary>
public class AccountTreeTests
{
    [Fact]
    public async Task ExpandingAnAccount_LoadsItsChildrenThroughTheTree()
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        // The popover provider is rendered first because MudBlazor draws popovers through it.
        ctx.Render<MudPopoverProvider>();
        var asked = new List<int?>();
        var cut = ctx.Render<AlsalioSelectList>(p => p
            .Add(c => c.InitialAccountNodes, [new AccountNodeViewModel { AccountId = 1, AccountNumber = "A1001", SiteCode = "6001000001", IsHasChild = true }])
            .Add(c => c.OnGetChildAccounts, id =>
            {
                asked.Add(id);
                return Task.FromResult(new List<AccountNodeViewModel> { new() { AccountId = 2, AccountNumber = "A1002", SiteCode = "6001000002" } });
            }));

        cut.Find("button[aria-label=AccountTree]").Click();
        cut.Find(".mud-treeview-item-arrow button").Click();

        cut.WaitForAssertion(() => Assert.Contains("A1002", cut.Markup));
        Assert.Equal([1], asked);
    }
}
