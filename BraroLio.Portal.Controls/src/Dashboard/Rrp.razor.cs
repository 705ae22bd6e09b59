/*
 * Renders a dashboard card for one state's wholesale price. A Metric wrapper sized by Width holds
 * a primary-coloured MudCard, and inside it a tooltip wraps the card content, with the state name
 * on top. Below the name the card shows one of three things: the formatted price and its update
 * time when Price has a value; "Not available" when there is no price and loading has finished;
 * and nothing while a price is still loading. Every text colour is read from Theme's light palette
 * at each render, so a null Theme leaves the CSS colour value empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.Dashboard;

/// <summary>
/// Card showing the wholesale market price for one state, with its last update time, wrapped in a
/// tooltip.
/// </summary>
public class Rrp : AlsalioControlComponentBase
{
    /// <summary>
    /// Passed unchanged to the Metric wrapper; if the parent never sets it, it stays 0.
    /// </summary>
    [Parameter] public int Width { get; set; }
    /// <summary>
    /// Printed as given in the title row; the empty default renders a blank title rather than
    /// failing on null.
    /// </summary>
    [Parameter, EditorRequired] public string State { get; set; } = string.Empty;
    /// <summary>
    /// Only read when Price has a value, so a time without a price never appears.
    /// </summary>
    [Parameter, EditorRequired] public DateTime? LastUpdated { get; set; }
    [Parameter, EditorRequired] public decimal? Price { get; set; }
    /// <summary>
    /// Unlike the spinner in the bill card, true here shows no indicator, only an empty area under
    /// the title while Price is null.
    /// </summary>
    [Parameter] public bool IsPriceDataLoading { get; set; }
    private string CardColor { get; set; } = string.Empty;

    /// <summary>
    /// Not used by the render tree, which always uses the primary palette colour.
    /// </summary>
    private string BgColor
    {
        get
        {
            // Only null gives pink; any value, including zero or a negative price, gives
            // lightgreen.
            if (Price == null)
            {
                return "pink";
            }

            return "lightgreen";
        }
    }
    
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers here run from 0 to 43 in source order, each used once, including across
        // the if and else branches below.
        __builder.OpenComponent<Metric>(0);
        __builder.AddComponentParameter(1, "Width", Width);
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudBlazor.MudCard>(3);
            __builder2.AddComponentParameter(4, "Style", "width: 100%; height: 100px; text-align: center; background-color: var(--mud-palette-primary)");
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)(__builder3 =>
            {
                // The tooltip wraps the whole card content, so hovering anywhere over the text
                // shows "Wholesale market price" at the end side, with an arrow.
                __builder3.OpenComponent<MudBlazor.MudTooltip>(6);
                __builder3.AddComponentParameter(7, "Text", "Wholesale market price");
                __builder3.AddComponentParameter(8, "Placement", MudBlazor.Placement.End);
                __builder3.AddComponentParameter(9, "Arrow", true);
                __builder3.AddAttribute(10, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<MudBlazor.MudCardContent>(11);
                    __builder4.AddComponentParameter(12, "Style", "width: 100%; padding: 16px 16px 0 16px;");
                    __builder4.AddAttribute(13, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.OpenComponent<AlsalioText>(14);
                        __builder5.AddComponentParameter(15, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Bold));
                        __builder5.AddComponentParameter(16, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                        __builder5.AddComponentParameter(17, "Typo", MudBlazor.Typo.h6);
                        __builder5.AddComponentParameter(18, "Align", MudBlazor.Align.Center);
                        __builder5.AddAttribute(19, "ChildContent", (RenderFragment)(__builder6 =>
                        {
                            __builder6.AddContent(20, State);
                        }));
                        __builder5.CloseComponent();

                        // A price is shown whenever present, even while IsPriceDataLoading is
                        // true; the loading flag only suppresses the "Not available" text.
                        if (Price.HasValue)
                        {
                            // The format "0.00" has no grouping, so 1234.5 renders as "$1234.50",
                            // while the bill card shows "$1,234.50" for the same value.
                            __builder5.OpenComponent<AlsalioText>(21);
                            __builder5.AddComponentParameter(22, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Medium));
                            __builder5.AddComponentParameter(23, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                            __builder5.AddComponentParameter(24, "Typo", MudBlazor.Typo.h4);
                            __builder5.AddComponentParameter(25, "Align", MudBlazor.Align.Center);
                            __builder5.AddAttribute(26, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                // The minus sign goes before the currency symbol: -12.5 renders as
                                // "-$12.50", not "$-12.50".
                                __builder6.AddContent(27, Price < 0 ? $"-${Math.Abs((decimal)Price!):0.00}" : $"${Price:0.00}");
                            }));
                            __builder5.CloseComponent();
                            // Whitespace markup between the price and the time line keeps its own
                            // sequence number, 28, which no other frame may take.
                            __builder5.AddMarkupContent(28, "\r\n                    ");
                            __builder5.OpenComponent<AlsalioText>(29);
                            __builder5.AddComponentParameter(30, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Bold));
                            __builder5.AddComponentParameter(31, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                            __builder5.AddComponentParameter(32, "Typo", MudBlazor.Typo.body2);
                            __builder5.AddComponentParameter(33, "Align", MudBlazor.Align.Center);
                            // The time format follows the current culture, so under an English
                            // culture 14:05:09 renders as "02:05:09 PM" before the zone label.
                            __builder5.AddAttribute(34, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                // 12-hour clock with AM/PM; the label " AEST" is appended verbatim
                                // with no time zone conversion, so LastUpdated must already be in
                                // that zone. A null LastUpdated leaves only " AEST".
                                __builder6.AddContent(35, LastUpdated?.ToString("hh:mm:ss tt"));
                                __builder6.AddContent(36, " AEST");
                            }));
                            __builder5.CloseComponent();
                        }
                        else if (!IsPriceDataLoading)
                        {
                            // Reached only when Price is null and loading has finished; a null
                            // price during loading falls past both branches and adds nothing.
                            __builder5.OpenComponent<AlsalioText>(37);
                            __builder5.AddComponentParameter(38, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Medium));
                            __builder5.AddComponentParameter(39, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                            __builder5.AddComponentParameter(40, "Typo", MudBlazor.Typo.h4);
                            __builder5.AddComponentParameter(41, "Align", MudBlazor.Align.Center);
                            __builder5.AddAttribute(42, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.AddContent(43, "Not available");
                            }));
                            __builder5.CloseComponent();
                        }
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // No work is added after render; firstRender is only forwarded to the base class.
        await base.OnAfterRenderAsync(firstRender);
    }
}
