/*
 * Renders an upload card whose form collects a name, a browser file and a file category into a
 * FileModel, with each field checked by FluentValidation rules. Submit validates the whole form,
 * then builds an UploadFileModel whose read stream is capped at MaxFileSize and hands it to the
 * parent through OnFileUpload. Clear then swaps in a fresh model and resets the form. The MudForm
 * is captured from the render tree, so Submit and Clear act on the form that is actually rendered.
 * Picking a file copies its name into the Name field.
 */
using System.Linq.Expressions;

using FluentValidation;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using BraroLio.Settlements.FrontEnd.Components;
using BraroLio.Settlements.FrontEnd.Models;

using UploadFileModel = BraroLio.Settlements.FrontEnd.Models.UploadFileModel;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseFileUpload : ComponentBase
{
    private const string UploadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM14 13v4h-4v-4H7l5-5 5 5h-3z\"/>";
    private const string ClearIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes. Both the validator's size rule and the read-stream
    /// limit in Submit use this value, so the two limits agree.
    /// </summary>
    private const long MaxFileSize = 10 * 1024 * 1024;

    /// <summary>
    /// Replaced by the reference capture in BuildForm once the form renders; this initial instance
    /// keeps the field non-null until then.
    /// </summary>
    private MudForm _form = new();

    private FileModel _model = new();
    private FileModelFluentValidator _validationRules = new();

    [Parameter]
    public EventCallback<UploadFileModel> OnFileUpload { get; set; }

    /// <summary>
    /// Overwrites any typed name with the selected file's name; the user can still edit it
    /// afterwards through the Name field.
    /// </summary>
    private void OnFileSelected(InputFileChangeEventArgs e)
    {
        _model.Name = e.File.Name;
    }

    /// <summary>
    /// Drives the Disabled state of the Submit button while the parent's upload handler runs.
    /// </summary>
    private bool _isSubmitting = false;

    private async Task Submit()
    {
        // Validates every input in the form, so IsValid covers name, file and category together.
        await _form.Validate();
        if (_form.IsValid)
        {
            _isSubmitting = true;
            var uploadModel = new UploadFileModel()
            {
                Name = _model.Name,
                Type = _model.FileCategory,
                FileStream = _model.File.OpenReadStream(MaxFileSize)
            };
            await OnFileUpload.InvokeAsync(uploadModel);
            // Cleared only after the parent's handler has finished being awaited.
            _isSubmitting = false;
            await Clear();
        }
    }

    private async Task Clear()
    {
        // A new model drops the name, file and category; ResetAsync then clears the inputs and
        // their validation messages.
        _model = new();
        await _form.ResetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioSettlementCard>(0);
        builder.AddComponentParameter(1, "Text", "Upload New");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildForm);
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(3);
        builder.AddComponentParameter(4, "Model", _model);
        // MudForm calls this delegate with the model and a property name, so each input is checked
        // only against its own rules.
        builder.AddComponentParameter(5, "Validation", _validationRules.ValidateValue);
        builder.AddComponentParameter(6, "ValidationDelay", 0);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
        {
            form.OpenComponent<MudCardContent>(8);
            form.AddAttribute(9, "ChildContent", (RenderFragment)BuildFields);
            form.CloseComponent();

            form.OpenComponent<MudCardActions>(60);
            form.AddAttribute(61, "ChildContent", (RenderFragment)BuildActions);
            form.CloseComponent();
        }));
        // Stores the rendered MudForm so Submit and Clear can call Validate, IsValid and
        // ResetAsync on it.
        builder.AddComponentReferenceCapture(70, component => _form = (MudForm)component);
        builder.CloseComponent();
    }

    private void BuildFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(10);
        // The For expressions tell each input which property it binds, and that property name is
        // what ValidateValue receives.
        builder.AddComponentParameter(11, "For", (Expression<Func<string>>)(() => _model.Name));
        builder.AddComponentParameter(12, "Immediate", true);
        builder.AddComponentParameter(13, "Label", "Name");
        builder.AddComponentParameter(14, "Value", _model.Name);
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Name = value));
        builder.CloseComponent();

        builder.OpenComponent<MudFileUpload<IBrowserFile>>(17);
        builder.AddComponentParameter(18, "For", (Expression<Func<IBrowserFile>>)(() => _model.File));
        builder.AddComponentParameter(19, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileSelected));
        builder.AddComponentParameter(20, "Files", _model.File);
        builder.AddComponentParameter(21, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, file => _model.File = file));
        // Shows the chosen file's name, or a fallback text when no file is set, for example after
        // Clear.
        builder.AddAttribute(22, "SelectedTemplate", (RenderFragment<IBrowserFile>)(file => selected =>
        {
            if (file != null)
            {
                selected.OpenComponent<MudText>(23);
                selected.AddAttribute(24, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(25, "Selected: ");
                    text.AddContent(26, file.Name);
                }));
                selected.CloseComponent();
            }
            else
            {
                selected.OpenComponent<MudText>(27);
                selected.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, "No File selected")));
                selected.CloseComponent();
            }
        }));
        builder.AddAttribute(30, "ActivatorContent", (RenderFragment)(buttons =>
        {
            // The file upload opens the file picker when its activator content is clicked.
            buttons.OpenComponent<MudButton>(31);
            buttons.AddComponentParameter(33, "Variant", Variant.Filled);
            buttons.AddComponentParameter(34, "Color", Color.Primary);
            buttons.AddComponentParameter(35, "StartIcon", UploadIcon);
            buttons.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "Select File")));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();

        // Clear sits beside the upload, not in its activator, so clicking it opens no picker.
        builder.OpenComponent<MudButton>(40);
        builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
        builder.AddComponentParameter(42, "Variant", Variant.Filled);
        builder.AddComponentParameter(43, "Color", Color.Primary);
        builder.AddComponentParameter(44, "StartIcon", ClearIcon);
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(text => text.AddContent(46, "Clear")));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<UploadFileType>>(48);
        builder.AddComponentParameter(49, "For", (Expression<Func<UploadFileType>>)(() => _model.FileCategory));
        builder.AddComponentParameter(50, "Label", "File Category");
        builder.AddComponentParameter(51, "AnchorOrigin", Origin.BottomCenter);
        builder.AddComponentParameter(52, "Value", _model.FileCategory);
        builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<UploadFileType>(this, category => _model.FileCategory = category));
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(items =>
        {
            // Adds one select item per enum value, labelled with ToDisplayString.
            foreach (var fileType in Enum.GetValues<UploadFileType>())
            {
                items.OpenComponent<MudSelectItem<UploadFileType>>(55);
                items.AddComponentParameter(56, "Value", fileType);
                items.AddAttribute(57, "ChildContent", (RenderFragment)(text => text.AddContent(58, fileType.ToDisplayString())));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(62);
        builder.AddComponentParameter(63, "Disabled", _isSubmitting);
        builder.AddComponentParameter(64, "Variant", Variant.Filled);
        builder.AddComponentParameter(65, "Color", Color.Primary);
        builder.AddComponentParameter(66, "Class", "ml-auto");
        builder.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(68, "ChildContent", (RenderFragment)(text => text.AddContent(69, "Submit")));
        builder.CloseComponent();
    }

    public class FileModel
    {
        public UploadFileType FileCategory { get; set; } = default!;

        public string Name { get; set; } = "";

        public IBrowserFile File { get; set; } = default!;
    }

    public class FileModelFluentValidator : AbstractValidator<FileModel>
    {
        public FileModelFluentValidator()
        {
            // Name must be between 1 and 100 characters; NotEmpty also rejects text made only of
            // whitespace.
            RuleFor(x => x.Name).NotEmpty().Length(1, 100);
            RuleFor(x => x.File).NotEmpty();
            // The size rule applies only when a file is set, so a missing file reports just the
            // NotEmpty error and File.Size is never read on null.
            When(x => x.File != null, () =>
            {
                RuleFor(x => x.File.Size).LessThanOrEqualTo(MaxFileSize).WithMessage("The maximum file size is 10 MB");
            });
        }

        /// <summary>
        /// Limits each run to the named property with IncludeProperties. A valid result returns an
        /// empty list, so the field shows no error; otherwise it returns every failing rule's
        /// message.
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
        {
            var result = await ValidateAsync(ValidationContext<FileModel>.CreateWithOptions((FileModel)model, x =>
            {
                x.IncludeProperties(propertyName);
            }));

            if (result.IsValid)
            {
                return [];
            }

            return result.Errors.Select(e => e.ErrorMessage);
        };
    }
}
