/*
 * Renders a dashboard tile inside a Metric wrapper. The tile is a primary-coloured card showing
 * the Title, with one of three states chosen on each render below it. While IsMetricDataLoading is
 * set, a small spinner shows. Otherwise a null LatestBill shows "Not applicable", and a present
 * one shows as a dollar amount. When PreviousBill is also set, an arrow line with the
 * caller-supplied Difference percentage follows the amount. All text takes its colour from the
 * inherited Theme's light-palette contrast colour, and the nested fragments build card, card
 * content and item in that order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor.Extensions;

namespace BraroLio.Portal.Controls.Dashboard;

public class MetricLatestBill : AlsalioControlComponentBase
{
    [Parameter, EditorRequired] public string Title { get; set; }

    [Parameter, EditorRequired] public decimal? LatestBill { get; set; }

    [Parameter, EditorRequired] public decimal? PreviousBill { get; set; }

    [Parameter, EditorRequired] public int? Difference { get; set; }

    [Parameter] public bool IsMetricDataLoading { get; set; }
    [Parameter] public int Width { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The sequence numbers are fixed for each call site and distinct across branches, so
        // Blazor's diffing can match frames between renders when the chosen state changes.
        __builder.OpenComponent<Metric>(0);
        // Width is only passed through to the Metric wrapper; the card inside fills it at 100%
        // width and a fixed 100px height.
        __builder.AddComponentParameter(1, "Width", Width);
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudBlazor.MudCard>(3);
            __builder2.AddComponentParameter(4, "Style", "width: 100%; height: 100px; background-color: var(--mud-palette-primary);");
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudBlazor.MudCardContent>(6);
                __builder3.AddComponentParameter(7, "Style", "align-items:center");
                __builder3.AddAttribute(8, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<AlsalioText>(9);
                    __builder4.AddComponentParameter(10, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Bold));
                    // With a null Theme, the null-conditional yields an empty colour, so the style
                    // becomes "color: ;" and the text keeps its inherited colour.
                    __builder4.AddComponentParameter(11, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                    __builder4.AddComponentParameter(12, "Typo", MudBlazor.Typo.subtitle2);
                    __builder4.AddComponentParameter(13, "Align", MudBlazor.Align.Center);
                    __builder4.AddAttribute(14, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.AddContent(15, Title);
                    }));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(16, "\r\n            ");
                    __builder4.OpenComponent<MudBlazor.MudItem>(17);
                    __builder4.AddComponentParameter(18, "Style", "display:flex; align-items: center; justify-content: center; flex-direction:column");
                    __builder4.AddAttribute(19, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        // Loading is checked first, so the spinner replaces any bill values passed
                        // in at the same time, even non-null ones.
                        if (IsMetricDataLoading)
                        {
                            __builder5.OpenComponent<MudBlazor.MudProgressCircular>(20);
                            __builder5.AddComponentParameter(21, "Style", "color:white");
                            __builder5.AddComponentParameter(22, "Size", MudBlazor.Size.Small);
                            __builder5.AddComponentParameter(23, "Indeterminate", true);
                            __builder5.CloseComponent();
                        }
                        else if (LatestBill == null)
                        {
                            // A missing latest bill shows the text alone, with no trend line,
                            // whatever PreviousBill holds.
                            __builder5.OpenComponent<AlsalioText>(24);
                            __builder5.AddComponentParameter(25, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Medium));
                            __builder5.AddComponentParameter(26, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                            __builder5.AddComponentParameter(27, "Typo", MudBlazor.Typo.h3);
                            __builder5.AddComponentParameter(28, "Align", MudBlazor.Align.Center);
                            __builder5.AddAttribute(29, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.AddContent(30, "Not applicable");
                            }));
                            __builder5.CloseComponent();
                        }
                        else
                        {
                            __builder5.OpenComponent<AlsalioText>(31);
                            __builder5.AddComponentParameter(32, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Medium));
                            __builder5.AddComponentParameter(33, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                            __builder5.AddComponentParameter(34, "Typo", MudBlazor.Typo.h3);
                            __builder5.AddComponentParameter(35, "Align", MudBlazor.Align.Center);
                            __builder5.AddAttribute(36, "ChildContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.AddContent(37, "$");
                                // The custom format adds group separators and two decimals under
                                // the current culture: 1234.5 becomes "1,234.50", which follows
                                // the literal "$" to show "$1,234.50".
                                __builder6.AddContent(38, $"{LatestBill:#,0.00}");
                            }));
                            __builder5.CloseComponent();

                            // The trend line needs both bills; with only LatestBill set, the
                            // amount stands alone.
                            if (PreviousBill is not null)
                            {
                                // Both values are non-null here, so the lifted comparison is a
                                // plain one: 120 against 100 gives "▲" and "increase", while an
                                // equal pair takes the "▼" branch.
                                var arrow = LatestBill > PreviousBill ? "▲" : "▼";

                                var text = LatestBill > PreviousBill ? "increase from previous month" : "decrease from previous month";

                                __builder5.OpenComponent<AlsalioText>(39);
                                __builder5.AddComponentParameter(40, "FontWeight", (BraroLio.Portal.Model.Enums.TextFontWeight?)(BraroLio.Portal.Model.Enums.TextFontWeight.Light));
                                __builder5.AddComponentParameter(41, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                                __builder5.AddComponentParameter(42, "Typo", MudBlazor.Typo.body2);
                                __builder5.AddAttribute(43, "ChildContent", (RenderFragment)(__builder6 =>
                                {
                                    __builder6.AddContent(44, arrow);
                                    __builder6.AddContent(45, " ");
                                    // The percentage is not computed from the two bills; it comes
                                    // straight from the Difference parameter, so it can disagree
                                    // with the arrow if the caller passes a mismatched value.
                                    __builder6.AddContent(46, Difference);
                                    __builder6.AddContent(47, "% ");
                                    __builder6.AddContent(48, text);
                                }));
                                __builder5.CloseComponent();
                            }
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
}
