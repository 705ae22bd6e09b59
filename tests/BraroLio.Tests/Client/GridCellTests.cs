/*
 * Renders the grid cell on its own, with MudBlazor's services and loose JS interop set up once in
 * the constructor for every test, and checks four cell kinds: an icon button whose row value
 * reaches the settings callback as a number, a link, plain text, and an edit and delete button
 * pair that follows the two label permissions.
 */
using Bunit;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using MudBlazor;
using MudBlazor.Services;

namespace BraroLio.Tests.Client;

/// <summary>Grid cells as the event and account lists build them.</summary>
public class GridCellTests : BunitContext
{
    public GridCellTests()
    {
        Services.AddMudServices();
        // Loose mode answers MudBlazor's unplanned JS calls with default values, so rendering does
        // not fail.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void SettingsButton_HandsTheRowIdToTheCaller()
    {
        int? opened = null;
        var cut = Render<AlsalioGridTd>(p => p
            .Add(x => x.DataLabel, "Settings")
            .Add(x => x.DataType, AlsalioGridPageColumnType.IconButton)
            .Add(x => x.DataValue, "42")
            .Add(x => x.OnSettingClick, id => { opened = id; return Task.CompletedTask; }));

        // The icon button cell has a single button, so Find needs no finer selector.
        cut.Find("button").Click();

        // The DataValue string "42" reaches the callback as the int 42.
        Assert.Equal(42, opened);
    }

    [Fact]
    public void LinkCell_PointsAtItsAddress_TextCellShowsItsValue()
    {
        var link = Render<AlsalioGridTd>(p => p
            .Add(x => x.DataType, AlsalioGridPageColumnType.Link)
            .Add(x => x.Link, "/Org/demo/Account/100")
            .Add(x => x.DataValue, "100"));
        var text = Render<AlsalioGridTd>(p => p.Add(x => x.DataValue, "Active"));

        Assert.Equal("/Org/demo/Account/100", link.Find("a").GetAttribute("href"));
        Assert.Equal("Active", text.Find("td").TextContent.Trim());
    }

    [Fact]
    public void EditAndDeleteButtons_FollowTheLabelPermissions()
    {
        var cut = Render<AlsalioGridTd>(p => p
            .Add(x => x.DataType, AlsalioGridPageColumnType.IconButtonGroup)
            .Add(x => x.CanEditLabel, true)
            .Add(x => x.CanDeleteLabel, false));

        // Edit comes first and delete second, so edit allowed with delete refused leaves only the
        // second button disabled.
        var buttons = cut.FindAll("button");
        Assert.False(buttons[0].HasAttribute("disabled"));
        Assert.True(buttons[1].HasAttribute("disabled"));
    }
}
