/*
 * Checks the app notifier against bUnit's navigation manager: the current org code follows the
 * address's segment after /Org on each navigation, and a new breadcrumb makes the bar visible
 * again after a page hid it.
 */
using Bunit;
using BraroLio.Portal.Client.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace BraroLio.Tests.Client;

/// <summary>The shared state pages write and the layout reads.</summary>
public class AppNotifierTests : BunitContext
{
    [Fact]
    public void CurrentOrg_FollowsTheAddress()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        var notifier = new AppNotifier(navigation);

        navigation.NavigateTo("/Org/demo/Sites");
        Assert.Equal("demo", notifier.CurrentOrgCode);

        navigation.NavigateTo("/Org/other/Home");
        Assert.Equal("other", notifier.CurrentOrgCode);
    }

    [Fact]
    public void NewBreadcrumb_IsShownAndAnnounced_AfterAPageHidIt()
    {
        var notifier = new AppNotifier(Services.GetRequiredService<NavigationManager>());
        var changes = 0;
        // Counts every change the notifier announces to the layout.
        notifier.OnChange += () => changes++;

        notifier.SetBreadcrumbVisibility(false);
        notifier.UpdateBreadcrumb([new BreadcrumbItem("Home", "/Org/demo/Home")]);

        Assert.True(notifier.BreadcrumbVisible);
        Assert.Equal("Home", Assert.Single(notifier.Breadcrumbs).Text);
        // Hiding the bar and setting the breadcrumb together raise OnChange twice.
        Assert.Equal(2, changes);
    }
}
