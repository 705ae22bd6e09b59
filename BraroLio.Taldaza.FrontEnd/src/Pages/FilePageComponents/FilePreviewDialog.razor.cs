/*
 * Shows a dialog telling the user that one file was uploaded and will be processed in the
 * background, with a single Ok button. Clicking Ok runs Submit, which closes the dialog through
 * the cascaded dialog instance with an Ok result carrying true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages.FilePageComponents;

public class FilePreviewDialog : ComponentBase
{
    /// <summary>
    /// The dialog host cascades the real instance when the dialog is shown; Submit and Cancel act
    /// on whatever instance is set here.
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new();
    [Parameter] public TaldazaFileDataDto InvoicePreviewData { get; set; } = new();
    void Submit() => MudDialog.Close(DialogResult.Ok(true));
    void Cancel() => MudDialog.Cancel();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTreeView<string>>(0);
            content.AddAttribute(1, "ChildContent", (RenderFragment)(tree =>
                tree.AddMarkupContent(2, "<p>1 File Uploaded. File will be processed in the background.</p>")));
            content.CloseComponent();
        }));
        builder.AddAttribute(2, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(0);
            actions.AddComponentParameter(1, "Color", Color.Primary);
            // Passing this as the receiver makes the component re-render after the click handler
            // runs.
            actions.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            actions.AddAttribute(3, "ChildContent", (RenderFragment)(button => button.AddContent(4, "Ok")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
