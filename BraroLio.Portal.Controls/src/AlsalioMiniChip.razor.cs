using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// Compact chip that wraps MudChip with a fixed small size and its own inline style block, and
    /// reports its Text when clicked.
    /// </summary>
    public class AlsalioMiniChip : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Class", "alsalio-mini-chip");
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Variant", Variant);
            builder.AddComponentParameter(4, "Text", Text);
            builder.AddComponentParameter(5, "CloseIcon", CloseIcon);
            builder.AddComponentParameter(6, "Color", Color);
            // The click is routed through HandleClick so consumers receive the chip's Text rather
            // than the raw mouse event.
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
            builder.CloseComponent();
            // The style block is emitted next to every chip instance; the !important rules are
            // what override MudChip's own padding, height and font size.
            builder.AddMarkupContent(8, "<style>\r\n    .alsalio-mini-chip{\r\n        padding: 0 6px !important;\r\n        margin: 4px 2px !important;\r\n        font-size: 10px !important;\r\n        height: 20px !important;\r\n        border-radius: 5px !important;\r\n    }\r\n    .alsalio-mini-chip button{\r\n        font-size: 0.9rem;\r\n        margin-inline-start:1px !important;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// <para>
        /// Add CloseIcon to the MudChip if needed to be used in LogicalUI setting chip when added to make it closable
        /// </para>
        /// </summary>
        [Parameter]
        public string CloseIcon { get; set; } = null!;

        [Parameter]
        public EventCallback<string> OnClickAsync { get; set; }

        /// <summary>
        /// Does nothing when no handler is bound, so chips without OnClickAsync stay inert on
        /// click.
        /// </summary>
        private async Task HandleClick()
        {
            if (OnClickAsync.HasDelegate)
            {
                await OnClickAsync.InvokeAsync(Text);
            }
        }

        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// <para>
        /// Default value is Primary. This is the background color of the chip.
        /// </para>
        /// </summary>
        [Parameter]
        public Color Color { get; set; } = Color.Primary;

        /// <summary>
        /// <para>
        /// Default value is Filled. This is the view of the chip. 
        /// </para>
        /// </summary>
        [Parameter]
        public Variant Variant { get; set; } = Variant.Filled;
    }
}
