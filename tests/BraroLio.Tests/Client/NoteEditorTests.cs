/*
 * Renders the note editor and reads back its HTML: text typed into the textarea comes out with
 * angle brackets escaped and newlines turned into br tags, while HTML loaded through
 * LoadHtmlContent returns unchanged.
 */
using Bunit;
using BraroLio.Portal.Client.Components.UI;
using MudBlazor.Services;

namespace BraroLio.Tests.Client;

/// <summary>What the note editor hands on as the note's HTML.</summary>
public class NoteEditorTests : BunitContext
{
    public NoteEditorTests()
    {
        Services.AddMudServices();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public async Task TypedText_IsEncodedAndKeepsItsLineBreaks()
    {
        var cut = Render<AlsalioRichTextEditor>();
        cut.Find("textarea").Change("Meter <2> read\nnext line");

        Assert.Equal("Meter &lt;2&gt; read<br />next line", await cut.Instance.GetHtml());
    }

    [Fact]
    public async Task LoadedHtml_ComesBackAsLoaded()
    {
        var cut = Render<AlsalioRichTextEditor>();
        // The call runs through InvokeAsync so that it is made on the renderer's dispatcher.
        await cut.InvokeAsync(() => cut.Instance.LoadHtmlContent("<p>Tariff <b>changed</b></p>"));

        Assert.Equal("<p>Tariff <b>changed</b></p>", await cut.Instance.GetHtml());
    }
}
