/*
 * Renders a MudBlazor dialog with one checkbox for rechecking all passed checks, and reports the
 * choice back to whoever opened the dialog. Ticking the checkbox stores the choice in _resetAll
 * through its ValueChanged callback. Ok closes the cascaded dialog instance with that bool as the
 * result, and Cancel cancels it instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Net.Http.Json;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents
{
    [Authorize]
    public class CaseCheckResetDialog : ComponentBase
    {
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }
        [Parameter]
        public int CaseId { get; set; }

        /// <summary>
        /// Starts false, so pressing Ok without ticking the box returns false.
        /// </summary>
        private bool _resetAll;

        /// <summary>
        /// The integer arguments are Blazor sequence numbers, and each must stay fixed for its
        /// source position so the renderer can diff frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudCheckBox<bool>>(2);
                content.AddAttribute(3, "Value", _resetAll);
                // Writing the value back keeps the checkbox controlled, and because the callback
                // is created with this as its receiver, the component re-renders after each
                // change.
                content.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Action<bool>)(value =>
                {
                    _resetAll = value;
                })));
                content.AddAttribute(5, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(6, "Recheck all passed check (slower)");
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(7, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(8);
                actions.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)Cancel));
                actions.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(11, "Cancel");
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(12, "\r\n        ");
                actions.OpenComponent<MudButton>(13);
                actions.AddAttribute(14, "Color", Color.Primary);
                actions.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)Close));
                actions.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(17, "Ok");
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        void Cancel() => MudDialog.Cancel();
        /// <summary>
        /// DialogResult.Ok wraps _resetAll, so the caller awaiting the dialog reads the bool from
        /// the result's Data.
        /// </summary>
        private void Close() => MudDialog.Close(DialogResult.Ok(_resetAll));
    }
}
