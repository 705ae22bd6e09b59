/*
 * A confirmation dialog built by hand with a render tree instead of Razor markup. It puts its body
 * and two buttons into a MudDialog and reports the user's choice through the cascaded dialog
 * instance: Ok(true) on confirm, a cancel result on Cancel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Common;

namespace BraroLio.Portal.Controls.Dialogs
{
    public class AlsalioDialog : ComponentBase
    {
        [CascadingParameter] 
        private MudDialogInstance MudDialog { get; set; } = null!;

        [Parameter]
        public string ContentText { get; set; } = string.Empty;

        [Parameter]
        public MarkupString ContentMarkup { get; set; }

        /// <summary>
        /// A non-empty ContentText takes priority; for example, ContentText "" with markup set
        /// renders the markup, while ContentText "Delete?" ignores any markup.
        /// </summary>
        public bool UseContentMarkup => string.IsNullOrEmpty(ContentText);

        [Parameter]
        public string ButtonText { get; set; } = string.Empty;

        [Parameter]
        public Color Color { get; set; }

        /// <summary>
        /// The null-conditional call skips closing when no dialog instance has cascaded in.
        /// </summary>
        private void Submit() => MudDialog?.Close(DialogResult.Ok(true));
        private void Cancel() => MudDialog?.Cancel();

        /// <summary>
        /// Blazor diffs by these fixed sequence numbers, so each source position keeps its own
        /// number across both render methods.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderContent);
            builder.AddAttribute(8, "DialogActions", (RenderFragment)RenderActions);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder content)
        {
            // The branches use separate sequence ranges (2–4 and 5–7) so switching between markup
            // and text is diffed as different content.
            if (UseContentMarkup)
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, ContentMarkup)));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<MudText>(5);
                content.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, ContentText)));
                content.CloseComponent();
            }
        }

        private void RenderActions(RenderTreeBuilder actions)
        {
            actions.OpenComponent<MudButton>(9);
            actions.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "Cancel")));
            actions.CloseComponent();

            // Adds literal whitespace between the two buttons.
            actions.AddMarkupContent(13, "\r\n        ");

            actions.OpenComponent<MudButton>(14);
            // The Color parameter styles only the filled confirm button; Cancel keeps MudButton
            // defaults.
            actions.AddComponentParameter(15, "Color", Color);
            actions.AddComponentParameter(16, "Variant", Variant.Filled);
            actions.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, ButtonText)));
            actions.CloseComponent();
        }
    }
}
