using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.UI;

/// <summary>
/// Editor for a note's content in its plainest form: a multi-line text box. Content holding HTML
/// tags is edited and returned as written; text without tags is returned as HTML, encoded, with its
/// line breaks kept.
/// </summary>
[Authorize]
public class AlsalioRichTextEditor : ComponentBase
{
    [Parameter] public string Label { get; set; } = "Content";
    [Parameter] public int Lines { get; set; } = 8;

    private string _content = string.Empty;

    /// <summary>The content as HTML.</summary>
    public Task<string> GetHtml()
    {
        var text = _content ?? string.Empty;
        if (Regex.IsMatch(text, "</?[a-zA-Z][^>]*>"))
            return Task.FromResult(text);
        var html = WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br />");
        return Task.FromResult(html);
    }

    /// <summary>Replaces the content with <paramref name="html"/>.</summary>
    public Task LoadHtmlContent(string html)
    {
        _content = html ?? string.Empty;
        StateHasChanged();
        return Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Label);
        builder.AddComponentParameter(2, "Lines", Lines);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Value", _content);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _content = value));
        builder.CloseComponent();
    }
}
