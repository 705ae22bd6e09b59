/*
 * Wraps a MudChip<string> in a MudTooltip that shows HelperText at the given Placement. Label
 * feeds the chip's Text, and the chip's TextChanged writes back through the Label setter, which
 * stores the new text and raises LabelChanged only when it differs from the current one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;

namespace BraroLio.Portal.Client.Components.UI.AlsalioChip;

[Authorize]
public class AlsalioChip: ComponentBase
{
    [Parameter] public Color  Color     { get; set; } = Color.Primary;
    [Parameter] public Placement Placement { get; set; } = Placement.Start;
    [Parameter] public Size   Size      { get; set; } = Size.Medium;
    [Parameter] public string HelperText { get; set; } = string.Empty;
    
    /// <summary>
    /// Backing store for Label; it starts empty rather than null.
    /// </summary>
    private string _label = string.Empty;

    [Parameter]
    public string Label
    {
        get => _label;
        set
        {
            // Ordinary string equality, so passing back the same text raises no LabelChanged; the
            // event's task is not awaited.
            if (value == _label)
            {
                return;
            }
            _label = value;
            LabelChanged.InvokeAsync(value);
        }
    }
    [Parameter] public EventCallback<string> LabelChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", HelperText);
        builder.AddComponentParameter(2, "Placement", Placement);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudChip<string>>(4);
            // Inline style fixes the chip's text colour whatever Color is chosen for the chip
            // itself.
            tooltipBuilder.AddComponentParameter(5, "Style", "color:#333333");
            tooltipBuilder.AddComponentParameter(6, "Size", Size);
            tooltipBuilder.AddComponentParameter(7, "Color", Color);
            tooltipBuilder.AddComponentParameter(8, "Text", Label);
            // Text edits from the chip go through the Label setter, and because this component is
            // the receiver it re-renders afterwards.
            tooltipBuilder.AddComponentParameter(9, "TextChanged", EventCallback.Factory.Create<string>(this, value => Label = value));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
