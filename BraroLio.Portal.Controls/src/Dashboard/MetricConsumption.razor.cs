/*
 * Shows one consumption figure as a titled card inside a Metric frame, with a tooltip stating that
 * it is the projected consumption for the current calendar year. OnParametersSetAsync turns
 * Consumption into display text stored in _consumption before each render. BuildRenderTree then
 * shows a spinner while IsMetricDataLoading is true, and otherwise shows that text, or "Not
 * applicable" when there is no value. Title and value text take their colour from the theme's
 * light palette contrast colour.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.Dashboard;

/// <summary>
/// The consumption metric display
/// </summary>
public class MetricConsumption : AlsalioControlComponentBase
{
    [Parameter]
    [EditorRequired]
    public string Title { get; set; } = null!;

    /// <summary>
    /// Null is accepted and renders as "Not applicable" rather than a number.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public decimal? Consumption { get; set; } = null;

    [Parameter]
    public int Width { get; set; }

    [Parameter]
    public bool IsMetricDataLoading { get; set; } = false;

    /// <summary>
    /// An empty string means there is no value to show, and the render turns it into "Not
    /// applicable".
    /// </summary>
    private string _consumption = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Metric>(0);
        builder.AddComponentParameter(1, "Width", Width);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(metric =>
        {
            metric.OpenComponent<MudCard>(3);
            metric.AddComponentParameter(4, "Style", "width: 100%; height: 100px; text-align: center;  background-color: var(--mud-palette-primary)");
            metric.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudTooltip>(6);
                // The tooltip wraps the whole card content, so hovering over either the title or
                // the value shows it.
                card.AddComponentParameter(7, "Text", "This is the projected consumption for the current calendar year");
                card.AddComponentParameter(8, "Placement", Placement.End);
                card.AddComponentParameter(9, "Arrow", true);
                card.AddAttribute(10, "ChildContent", (RenderFragment)(tooltip =>
                {
                    tooltip.OpenComponent<MudCardContent>(11);
                    tooltip.AddComponentParameter(12, "Style", "width: 100%; padding: 16px 16px 0 16px;");
                    tooltip.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<AlsalioText>(14);
                        content.AddComponentParameter(15, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                        // When Theme is null, this produces "color: ;", which the browser ignores,
                        // so the text keeps its inherited colour.
                        content.AddComponentParameter(16, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                        content.AddComponentParameter(17, "Typo", Typo.subtitle2);
                        content.AddComponentParameter(18, "Align", Align.Center);
                        content.AddAttribute(19, "ChildContent", (RenderFragment)(titleText =>
                        {
                            titleText.AddContent(20, Title);
                        }));
                        content.CloseComponent();
                        content.AddMarkupContent(21, "\r\n\r\n                ");
                        content.OpenComponent<MudItem>(22);
                        content.AddComponentParameter(23, "Style", "display:flex; align-items: center; justify-content: center; flex-direction:column");
                        content.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                        {
                            // Loading takes priority: the spinner replaces the value even when
                            // Consumption already holds a number.
                            if (IsMetricDataLoading)
                            {
                                item.OpenComponent<MudProgressCircular>(25);
                                item.AddComponentParameter(26, "Style", "color:white");
                                item.AddComponentParameter(27, "Size", Size.Small);
                                item.AddComponentParameter(28, "Indeterminate", true);
                                item.CloseComponent();
                            }
                            else
                            {
                                item.OpenComponent<AlsalioText>(29);
                                item.AddComponentParameter(30, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                                item.AddComponentParameter(31, "style", $"color: {Theme?.PaletteLight.PrimaryContrastText};");
                                item.AddComponentParameter(32, "Typo", Typo.h3);
                                item.AddComponentParameter(33, "Align", Align.Center);
                                item.AddAttribute(34, "ChildContent", (RenderFragment)(valueText =>
                                {
                                    // For example, a null Consumption leaves _consumption empty,
                                    // so this shows "Not applicable".
                                    valueText.AddContent(35, string.IsNullOrEmpty(_consumption) ? "Not applicable" : _consumption);
                                }));
                                item.CloseComponent();
                            }
                        }));
                        content.CloseComponent();
                    }));
                    tooltip.CloseComponent();
                }));
                card.CloseComponent();
            }));
            metric.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // The threshold for switching units: values below 1000 are shown in kWh, and 1000 or more
        // are divided by 1000 and shown in MWh.
        int conversionFactor = 1000;
        if (Consumption != null)
        {
            // If the value is lower than conversion factor, then display the data in kWh that comes in kWh.
            // If the value is higher than conversion factor, then convert the data to MWh and display data in MWh.
            if (Consumption < conversionFactor)
            {
                // For example, 950.5 becomes "950.50 kWh", and negative values also land here
                // because they are below the threshold. string.Format uses the current culture, so
                // the group and decimal separators follow it.
                _consumption = string.Format("{0:#,0.00} kWh", Consumption);
            }
            else
            {
                // For example, 12345.678 becomes 12.345678, shown as "12.35 MWh". A value of
                // exactly 1000 shows as "1.00 MWh", and 1500000 shows as "1,500.00 MWh".
                _consumption = string.Format("{0:#,0.00} MWh", (Convert.ToDecimal(Consumption) / conversionFactor));
            }
        }
        else
        {
            // Cleared so that a value formatted for earlier parameters is not shown after
            // Consumption becomes null.
            _consumption = string.Empty;
        }

        await base.OnParametersSetAsync();
    }
}
