using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// A component that displays information in a styled paper container with optional title, subtitle, and action button.
/// </summary>
public class AlsalioInfoCard : ComponentBase
{
    /// <summary>
    /// Gets or sets the main content to be displayed in the card.
    /// Takes precedence over KeyValueDictionary if both are provided.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the title displayed at the top of the card.
    /// </summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Gets or sets the secondary text displayed below the title.
    /// </summary>
    [Parameter]
    public string? Subtitle { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the components elevation.
    /// </summary>
    [Parameter]
    public int Elevation { get; set; } = 1;

    /// <summary>
    /// Gets or sets the height of the card in pixels (e.g., "200px").
    /// </summary>
    [Parameter]
    public string? Height { get; set; }

    /// <summary>
    /// Gets or sets the text displayed on the action button.
    /// </summary>
    [Parameter]
    public string? ButtonText { get; set; }

    /// <summary>
    /// Gets or sets the URL for the action button's hyperlink.
    /// </summary>
    [Parameter]
    public string? ButtonLink { get; set; }

    /// <summary>
    /// Gets or sets the content to be displayed on the right side of the title.
    /// </summary>
    [Parameter]
    public RenderFragment? RightIcon { get; set; }

    /// <summary>
    /// Gets or sets the callback invoked when the action button is clicked.
    /// </summary>
    [Parameter]
    public Action? OnClick { get; set; }

    /// <summary>
    /// Gets or sets additional CSS styling for the container.
    /// </summary>
    [Parameter]
    public string? Style { get; set; }

    /// <summary>
    /// Gets or sets a dictionary of key-value pairs to display in a table format.
    /// </summary>
    [Parameter]
    public Dictionary<string, (string text, string link)>? KeyValueDictionary { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Elevation", 0);
        builder.AddAttribute(2, "Style", Style);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(4, "div");
            // When Height is null this becomes "min-height: " with no value.
            paper.AddAttribute(5, "Style", "min-height: " + GetCardHeight());
            paper.AddAttribute(6, "Height", GetCardHeight());

            if (Title is not null)
            {
                paper.OpenElement(7, "div");
                paper.AddAttribute(8, "style", "display: flex; justify-content: space-between");
                paper.OpenComponent<MudText>(9);
                paper.AddAttribute(10, "Color", Color.Primary);
                paper.AddAttribute(11, "Class", "mb-3");
                paper.AddAttribute(12, "Typo", Typo.h6);
                paper.AddAttribute(13, "Style", "font-weight: 700; font-size: 16px");
                paper.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, Title)));
                paper.CloseComponent();
                if (RightIcon is not null)
                {
                    paper.AddContent(16, RightIcon);
                }

                paper.CloseElement();
            }

            if (Subtitle is not null)
            {
                paper.OpenComponent<MudText>(17);
                paper.AddAttribute(18, "Style", "color:#BDBDBD; font-size: 12px; font-weight: 900;");
                paper.AddAttribute(19, "Typo", Typo.subtitle1);
                paper.AddAttribute(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, Subtitle)));
                paper.CloseComponent();
            }

            // ChildContent wins; the dictionary table appears only when there is no ChildContent
            // and the dictionary has entries.
            if (ChildContent is not null)
            {
                paper.AddContent(22, ChildContent);
            }
            else if (KeyValueDictionary is not null && KeyValueDictionary.Count > 0)
            {
                paper.OpenComponent<AlsalioLabelValuePair>(23);
                paper.AddAttribute(24, "DataDictionary", KeyValueDictionary);
                paper.AddAttribute(25, "Table", true);
                paper.CloseComponent();
            }

            paper.CloseElement();

            // The action row needs text and either a link or a click handler; with only text, no
            // button renders.
            if (ButtonText is not null && (ButtonLink is not null || OnClick is not null))
            {
                paper.OpenElement(26, "div");
                // This 33px row height matches the 33px that GetCardHeight adds when no button is
                // shown.
                paper.AddAttribute(27, "style", "border-top:1px solid lightgray; border-radius: 0; height: 33px");
                paper.OpenComponent<MudButton>(28);
                paper.AddAttribute(29, "Href", ButtonLink);
                paper.AddAttribute(30, "Variant", Variant.Text);
                paper.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick?.Invoke()));
                paper.AddAttribute(32, "FullWidth", true);
                paper.AddAttribute(33, "Style", "justify-content: start; padding-right: 12px; font-size: 12px");
                paper.AddAttribute(34, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>");
                paper.AddAttribute(35, "ChildContent", (RenderFragment)(button => button.AddContent(36, ButtonText)));
                paper.CloseComponent();
                paper.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Keeps the total card height the same with or without the action row.
    /// </summary>
    private string? GetCardHeight()
    {
        if (Height is not null)
        {
            // Height must end in a two-character unit such as "px"; "200px" gives 200, and any
            // other format throws.
            var numericHeight = int.Parse(Height?.Substring(0, Height.Length - 2));
            if (ButtonText is null)
            {
                // Without a button the 33px action row is added to the content area, so "200px"
                // becomes "233px".
                return $"{numericHeight + 33}px";
            }
            else
            {
                return Height;
            }
        }
        else
        {
            return "";    
        }
    }
}
