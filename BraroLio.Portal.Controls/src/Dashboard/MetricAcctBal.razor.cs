/*
 * Renders an account balance tile as nested Blazor components: a Metric grid item sized by Width
 * wraps a primary-coloured card, and the card's content branches on whether AccountBalance has a
 * value. Every render reads the parameters again, and GetDueDate runs inside the title fragment,
 * so the due-date text is worked out at render time rather than cached. Text colours come from
 * Theme on the base class; if Theme is null, the interpolated colour value is empty and the style
 * reads "color: ;".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.Dashboard;

/// <summary>
/// Account balance tile; a null balance shows the title with a spinner or "Not available",
/// otherwise the title, the due date and the formatted balance.
/// </summary>
public class MetricAcctBal : AlsalioControlComponentBase
{
    [Parameter]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// EditorRequired only makes the tooling warn when a caller omits the parameter; null is still
    /// a valid runtime value and selects the placeholder branch.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public decimal? AccountBalance { get; set; } = null;

    [Parameter]
    public DateTime? DueDate { get; set; } = null;

    /// <summary>
    /// Forwarded unchanged to Metric, which uses it as the grid item's xs span, so an unset value
    /// reaches Metric as 0.
    /// </summary>
    [Parameter]
    public int Width { get; set; }

    /// <summary>
    /// Picks between a spinner and the "Not available" text when there is no balance.
    /// </summary>
    [Parameter]
    public bool IsMetricDataLoading { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only Width is forwarded, so Metric's Class and Style stay null for this tile.
        builder.OpenComponent<Metric>(0);
        builder.AddComponentParameter(1, "Width", Width);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(metric =>
        {
            metric.OpenComponent<MudCard>(3);
            metric.AddComponentParameter(4, "Style", "width: 100%; height: 100px; background-color: var(--mud-palette-primary)");
            metric.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(6);
                // The two branches use separate fixed sequence ranges, 8 to 29 and 30 to 46. When
                // the balance switches between null and a value, Blazor's diff therefore replaces
                // the frames instead of patching one branch into the other.
                card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                {
                    // Null means no balance was supplied; the loading flag is only consulted in
                    // this branch, so a known balance shows even while loading.
                    if (AccountBalance == null)
                    {
                        content.OpenComponent<AlsalioText>(8);
                        content.AddComponentParameter(9, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                        content.AddComponentParameter(10, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                        content.AddComponentParameter(11, "Typo", Typo.subtitle2);
                        content.AddComponentParameter(12, "Align", Align.Center);
                        content.AddAttribute(13, "ChildContent", (RenderFragment)(titleText =>
                        {
                            titleText.AddContent(14, Title);
                        }));
                        content.CloseComponent();
                        // Literal whitespace placed between the title and the value block, kept as
                        // markup rather than a component.
                        content.AddMarkupContent(15, "\r\n                ");
                        content.OpenComponent<MudItem>(16);
                        content.AddComponentParameter(17, "Style", "display:flex; align-items: center; justify-content: center; flex-direction:column");
                        content.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                        {
                            // Gives an indeterminate small white spinner while loading; otherwise
                            // the fixed placeholder text.
                            if (IsMetricDataLoading)
                            {
                                item.OpenComponent<MudProgressCircular>(19);
                                item.AddComponentParameter(20, "Style", "color:white");
                                item.AddComponentParameter(21, "Size", Size.Small);
                                item.AddComponentParameter(22, "Indeterminate", true);
                                item.CloseComponent();
                            }
                            else
                            {
                                item.OpenComponent<AlsalioText>(23);
                                item.AddComponentParameter(24, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                                item.AddComponentParameter(25, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                                item.AddComponentParameter(26, "Typo", Typo.h3);
                                item.AddComponentParameter(27, "Align", Align.Center);
                                item.AddAttribute(28, "ChildContent", (RenderFragment)(valueText =>
                                {
                                    valueText.AddContent(29, "Not available");
                                }));
                                item.CloseComponent();
                            }
                        }));
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenComponent<AlsalioText>(30);
                        content.AddComponentParameter(31, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                        // The title colour here comes from a CSS variable, unlike the theme
                        // contrast colour used for the title in the null branch.
                        content.AddComponentParameter(32, "style", "color: var(--mud-palette-primary-text);");
                        content.AddComponentParameter(33, "Align", Align.Center);
                        content.AddComponentParameter(34, "Typo", Typo.subtitle2);
                        content.AddAttribute(35, "ChildContent", (RenderFragment)(titleText =>
                        {
                            titleText.AddContent(36, Title);
                            titleText.AddContent(37, " ");
                            // Calling GetDueDate here makes the date part of the same text node as
                            // the title. When it returns empty, the title simply ends in the space
                            // added on the line above.
                            titleText.AddContent(38, GetDueDate());
                        }));
                        content.CloseComponent();
                        content.AddMarkupContent(39, "\r\n                ");
                        content.OpenComponent<AlsalioText>(40);
                        content.AddComponentParameter(41, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                        // The balance text uses the theme contrast colour, like both texts in the
                        // null branch.
                        content.AddComponentParameter(42, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                        content.AddComponentParameter(43, "Align", Align.Center);
                        content.AddComponentParameter(44, "Typo", Typo.h3);
                        content.AddAttribute(45, "ChildContent", (RenderFragment)(valueText =>
                        {
                            // Zero and negative balances both show as "$0"; for example 1234.5
                            // shows as "$1,234.50".
                            valueText.AddContent(46, AccountBalance > 0 ? $"${AccountBalance:#,0.00}" : "$0");
                        }));
                        content.CloseComponent();
                    }
                }));
                card.CloseComponent();
            }));
            metric.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the date suffix for the title. It is only reached from the non-null branch, yet it
    /// still checks the balance itself, because a null AccountBalance also makes the comparison
    /// false.
    /// </summary>
    private string GetDueDate()
    {
        // The date is shown only for a positive balance and a real date, so credits, zero balances
        // and DateTime.MinValue add no text to the title.
        if (DueDate != null && DueDate != DateTime.MinValue && AccountBalance > 0)
        {
            // Day first, for example "on 05/03/2024".
            return $"on {DueDate:dd/MM/yyyy}";
        }
        else
        {
            // An empty result leaves the title with nothing after its trailing space.
            return string.Empty;
        }
    }
}
