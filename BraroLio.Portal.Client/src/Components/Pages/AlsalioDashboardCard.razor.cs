/*
 * Renders a dashboard card as a MudPaper holding a padded, coloured body and, below it, an
 * optional full-width footer button. The body shows an optional title row with an icon on the
 * right, an optional grey subtitle and the caller's child content. BuildRenderTree sets only the
 * paper's elevation and style and hands the inner markup to RenderPaperContent. RenderPaperContent
 * calls GetCardHeight to size the body from Height and from whether ButtonText is set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;
[Authorize]
public class AlsalioDashboardCard : ComponentBase
{
    /// <summary>
    /// SVG inner markup handed to the footer button as its end icon.
    /// </summary>
    private const string ArrowIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>";

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string Subtitle { get; set; }

    [Parameter]
    public string Height { get; set; }

    [Parameter]
    public string ButtonText { get; set; }

    [Parameter]
    public string ButtonLink { get; set; }

    [Parameter]
    public RenderFragment RightIcon { get; set; }

    [Parameter]
    public Action OnClick { get; set; }
    [Parameter]
    public string Style { get; set; }
    [Parameter]
    public int Elevation { get; set; }
    /// <summary>
    /// Applied to the inner body div, not to the paper, so the paper's own background shows only
    /// around the footer.
    /// </summary>
    [Parameter]
    public string BackgroundColor { get; set; } = "#FAFAFA";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, nameof(MudPaper.Elevation), Elevation);
        builder.AddComponentParameter(2, nameof(MudPaper.Style), Style);
        // The cast turns the method group into a RenderFragment, so the paper calls
        // RenderPaperContent with its own builder when it renders its content.
        builder.AddAttribute(3, nameof(MudPaper.ChildContent), (RenderFragment)RenderPaperContent);
        builder.CloseComponent();
    }

    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        // Computed once per render so the inline min-height and the Height attribute always carry
        // the same value.
        var cardHeight = GetCardHeight();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "Style", $"padding: 12px; background-color: {BackgroundColor}; min-height: {cardHeight}");
        builder.AddAttribute(6, "Height", cardHeight);

        // RightIcon is rendered only inside this row, so it is dropped whenever Title is null; the
        // flex layout with space-between pushes it to the far right of the title.
        if (Title != null)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display: flex; justify-content: space-between");
            builder.OpenComponent<MudText>(9);
            builder.AddComponentParameter(10, nameof(MudText.Color), Color.Primary);
            builder.AddComponentParameter(11, nameof(MudText.Typo), Typo.h6);
            builder.AddComponentParameter(12, nameof(MudText.Style), "font-weight: 700; font-size: 16px");
            builder.AddAttribute(13, nameof(MudText.ChildContent), (RenderFragment)(content => content.AddContent(14, Title)));
            builder.CloseComponent();
            if (RightIcon != null)
            {
                builder.AddContent(15, RightIcon);
            }
            builder.CloseElement();
        }

        if (Subtitle != null)
        {
            builder.OpenComponent<MudText>(16);
            builder.AddComponentParameter(17, nameof(MudText.Style), "color:#BDBDBD; font-size: 12px; font-weight: 900;");
            builder.AddComponentParameter(18, nameof(MudText.Typo), Typo.subtitle1);
            builder.AddAttribute(19, nameof(MudText.ChildContent), (RenderFragment)(content => content.AddContent(20, Subtitle)));
            builder.CloseComponent();
        }

        if (ChildContent != null)
        {
            builder.AddContent(21, ChildContent);
        }
        // The body div is closed before the footer so the button sits outside the padded, coloured
        // area.
        builder.CloseElement();

        // A footer needs text plus at least one action; when both ButtonLink and OnClick are set,
        // both are passed to the same button.
        if (ButtonText != null && (ButtonLink != null || OnClick != null))
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "border-top:1px solid lightgray; border-radius: 0; height: 33px");
            builder.OpenComponent<MudButton>(24);
            builder.AddComponentParameter(25, nameof(MudButton.Href), ButtonLink);
            builder.AddComponentParameter(26, nameof(MudButton.Variant), Variant.Text);
            // Using this card as the EventCallback receiver re-renders the card after a click, and
            // the null-conditional call lets a link-only button render without a handler.
            builder.AddComponentParameter(27, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick?.Invoke()));
            builder.AddComponentParameter(28, nameof(MudButton.FullWidth), true);
            builder.AddComponentParameter(29, nameof(MudButton.Style), "justify-content: start; padding-right: 12px; font-size: 12px");
            builder.AddComponentParameter(30, nameof(MudButton.EndIcon), ArrowIcon);
            builder.AddAttribute(31, nameof(MudButton.ChildContent), (RenderFragment)(content => content.AddContent(32, ButtonText)));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Expects Height as a number followed by a two-character unit, for example "200px", which
    /// parses to 200; int.Parse throws on anything else. With ButtonText null, 33 (the footer's
    /// height) is added, giving "233px". Otherwise Height is returned unchanged. A null Height
    /// yields an empty string.
    /// </summary>
    private string GetCardHeight()
    {
        if (Height != null)
        {
            var height = int.Parse(Height?.Substring(0, Height.Length - 2));
            if (ButtonText == null)
            {
                return $"{height + 33}px";
            }
            else
                return Height;
        }

        return String.Empty;
    }
}
