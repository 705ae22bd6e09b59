/*
 * Shows a small filled MudChip with the given Text and Color only when Value is true. When Value
 * is false, nothing is rendered, so the chip works as an on/off badge.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioTitleChip:ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public bool Value { get; set; }

        /// <summary>
        /// When this is not set, the enum's default value is used.
        /// </summary>
        [Parameter]
        public Color Color { get; set; }

        [Parameter]
        [EditorRequired]
        public string Text { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Value)
            {
                // <MudChip Size="Size.Small" Color="@Color" Variant="Variant.Filled">@Text</MudChip>
                {
                    // The Text is passed as child content, not as the chip's string Value, so it
                    // shows as the chip label.
                    __builder.OpenComponent<MudChip<string>>(0);
                    __builder.AddComponentParameter(1, "Size", Size.Small);
                    __builder.AddComponentParameter(2, "Color", Color);
                    __builder.AddComponentParameter(3, "Variant", Variant.Filled);
                    __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        // @Text
                        __builder2.AddContent(5, Text);
                    }));
                    __builder.CloseComponent();
                }
            }
        }
    }
}
