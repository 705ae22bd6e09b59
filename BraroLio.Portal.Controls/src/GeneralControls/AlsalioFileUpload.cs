/*
 * Renders a drop zone: an invisible file input is stretched over an outlined paper, so a drop or a
 * click on the area reaches the input, and each picked file's name shows as a chip. Drag events
 * swap the paper's class to add a primary border, and a change of files resets the border and
 * appends the new names. The toolbar opens the picker through a captured component reference,
 * passes the Upload click to the parent's OnUploadFiles callback, and lets Clear empty the list.
 * Upload and Clear are disabled while no name is held.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls;

public class AlsalioFileUpload : ComponentBase
{
    /// <summary>
    /// Invoked with no arguments when Upload is clicked; this component passes the callback neither
    /// the files nor their names.
    /// </summary>
    [Parameter] public Func<Task> OnUploadFiles { get; set; }

    private const string DefaultDragClass = "relative rounded-lg border-2 border-dashed pa-4 mt-4 mud-width-full mud-height-full z-10";

    /// <summary>
    /// Read on each render, so a drag event's change shows on the re-render that the event callback
    /// triggers.
    /// </summary>
    private string _dragClass = DefaultDragClass;
    /// <summary>
    /// Holds names only, in the order picked, and keeps duplicates, so picking the same file twice
    /// shows two chips. It drives the chips and the disabled state of Upload and Clear.
    /// </summary>
    private readonly List<string> _fileNames = [];

    [Parameter] public int Height { get; set; } = 100;

    /// <summary>
    /// Runs as an event callback, so the component re-renders afterwards: the chips disappear and
    /// Upload and Clear become disabled.
    /// </summary>
    private async Task Clear()
    {
        _fileNames.Clear();
        ClearDragClass();
        await Task.Delay(100);
    }

    /// <summary>
    /// Resets the border first, because a drop ends the drag. The names from this change go after
    /// those already held, so two files and then one more give three chips.
    /// </summary>
    private void OnInputFileChanged(InputFileChangeEventArgs e)
    {
        ClearDragClass();

        // Uses the default limit of ten files; a change that brings more than ten throws.
        var files = e.GetMultipleFiles();
        foreach (var file in files)
        {
            _fileNames.Add(file.Name);
        }
    }

    private void SetDragClass() => _dragClass = $"{DefaultDragClass} mud-border-primary";

    private void ClearDragClass() => _dragClass = DefaultDragClass;

    /// <summary>
    /// Set by the reference capture during rendering and null until then; the Open File Picker
    /// click dereferences it without a check.
    /// </summary>
    private MudFileUpload<IReadOnlyList<IBrowserFile>>? _fileUpload;

    /// <summary>
    /// Each sequence number belongs to a fixed source position so the renderer can match frames
    /// across renders; keep them constant when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Style", "width: 100%");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudFileUpload<IReadOnlyList<IBrowserFile>>>(3);
            stack.AddComponentParameter(4, "AppendMultipleFiles", true);
            stack.AddComponentParameter(5, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChanged));
            stack.AddComponentParameter(6, "Hidden", false);
            // The input sits at z-20 over the paper at z-10 and is made transparent, so drops and
            // clicks land on it. The toolbar at z-30 stays clickable above it.
            stack.AddComponentParameter(7, "InputClass", "absolute mud-width-full mud-height-full overflow-hidden z-20");
            stack.AddComponentParameter(8, "InputStyle", "opacity:0");
            // Entering adds the primary border, and leaving or ending the drag restores the
            // default class.
            stack.AddComponentParameter(9, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, SetDragClass));
            stack.AddComponentParameter(10, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, ClearDragClass));
            stack.AddComponentParameter(11, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, ClearDragClass));
            stack.AddAttribute(12, "ActivatorContent", (RenderFragment)(template =>
            {
                template.OpenComponent<MudPaper>(13);
                template.AddComponentParameter(14, "Height", $"{Height}px");
                template.AddComponentParameter(15, "Outlined", true);
                template.AddComponentParameter(16, "Class", _dragClass);
                template.AddAttribute(17, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<AlsalioText>(18);
                    paper.AddComponentParameter(19, "Class", "mr-2");
                    paper.AddComponentParameter(20, "Typo", Typo.body1);
                    paper.AddComponentParameter(21, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                    paper.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "Drag and drop files here or click")));
                    paper.CloseComponent();
                    // Renders one chip per held name. Every chip shares the same sequence number,
                    // which is the usual form for frames rendered in a loop.
                    foreach (var file in _fileNames)
                    {
                        paper.OpenComponent<MudChip<string>>(24);
                        paper.AddComponentParameter(25, "Color", Color.Primary);
                        paper.AddComponentParameter(26, "Text", file);
                        paper.CloseComponent();
                    }
                }));
                template.CloseComponent();
                template.OpenComponent<MudToolBar>(28);
                template.AddComponentParameter(29, "Gutters", false);
                template.AddComponentParameter(30, "Class", "relative d-flex justify-end gap-4 z-30");
                template.AddAttribute(31, "ChildContent", (RenderFragment)(toolBar =>
                {
                    toolBar.OpenComponent<MudButton>(32);
                    // A click opens the browser's file dialog.
                    toolBar.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _fileUpload!.OpenFilePickerAsync()));
                    toolBar.AddComponentParameter(34, "Color", Color.Primary);
                    toolBar.AddComponentParameter(36, "Variant", Variant.Filled);
                    toolBar.AddComponentParameter(37, "Style", "text-transform:none");
                    toolBar.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, "Open File Picker")));
                    toolBar.CloseComponent();

                    toolBar.OpenComponent<MudButton>(41);
                    toolBar.AddComponentParameter(42, "Color", Color.Primary);
                    // With no names held, both Upload and Clear are disabled.
                    toolBar.AddComponentParameter(43, "Disabled", !_fileNames.Any());
                    toolBar.AddComponentParameter(44, "Variant", Variant.Filled);
                    toolBar.AddAttribute(45, "ChildContent", (RenderFragment)(text => text.AddContent(46, "Upload")));
                    toolBar.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnUploadFiles));
                    toolBar.CloseComponent();

                    toolBar.OpenComponent<MudButton>(48);
                    toolBar.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
                    toolBar.AddComponentParameter(50, "Color", Color.Error);
                    toolBar.AddComponentParameter(51, "Disabled", !_fileNames.Any());
                    toolBar.AddComponentParameter(52, "Variant", Variant.Filled);
                    toolBar.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, "Clear")));
                    toolBar.CloseComponent();
                }));
                template.CloseComponent();
            }));
            // Stores the MudFileUpload instance after it renders, so the picker button can call
            // OpenFilePickerAsync on it.
            stack.AddComponentReferenceCapture(55, reference => _fileUpload = (MudFileUpload<IReadOnlyList<IBrowserFile>>)reference);
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
