/*
 * Holds the settings for a form field (label, styles, MudBlazor variant and margin, value) and a
 * titled list of render fragments for a page to draw.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Models;

public class NominationItem
{
    public string? Label { get; set; }
    public string? FieldStyle { get; set; }
    /// <summary>
    /// New items start enabled, outlined and dense, with the mt-2 class.
    /// </summary>
    public string? Class { get; set; } = "mt-2";
    public Variant Variant { get; set; } = Variant.Outlined;
    public Margin Margin { get; set; } = Margin.Dense;
    public string? ItemStyle { get; set; }
    public object? Value { get; set; }
    public decimal? DecimalValue { get; set; }
    public bool Disable { get; set; } = false;
}

public class NominationPaper
{
    public string? Title { get; set; }
    public List<RenderFragment> RenderFragments { get; set; } = new();
}
