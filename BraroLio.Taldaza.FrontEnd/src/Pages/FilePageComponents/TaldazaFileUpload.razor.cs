/*
 * Lets the user pick a file, passes the first one to the parent through OnFileUpload, and then
 * reads the parent-set FileUploadError and FileUploadResponse. If there is no error and previews
 * are enabled, it signals completion and opens a preview dialog. It clears the form after every
 * upload attempt. A FluentValidation rule, wrapped as a per-field delegate, validates the form.
 */
using FluentValidation;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

using MudBlazor;

using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages.FilePageComponents;

public partial class TaldazaFileUpload
{
    [Inject]
    IDialogService Dialog { get; set; } = null!;

    [Parameter]
    public EventCallback<IBrowserFile> OnFileUpload { get; set; }

    [Parameter]
    public EventCallback ClearUploadState { get; set; }

    [Parameter]
    public EventCallback OnFileUploadCompleted { get; set; }

    [Parameter]
    public string FileUploadError { get; set; } = string.Empty;

    [Parameter]
    public TaldazaFileDataDto FileUploadResponse { get; set; } = new();

    [Parameter]
    public EventCallback OnCancel { get; set; }
    [Parameter]
    public bool IsCancelEnabled { get; set; } = false;

    [Parameter]
    public bool IsClearEnabled { get; set; } = true;

    [Parameter]
    public bool IsFilePickerEnabled { get; set; } = true;

    [Parameter]
    public bool ShowFileUpladPreview { get; set; } = true;

    private Model _model = new();
    private bool _isValid;
    private bool _isTouched;

    private MudForm _form = new();
    private MudFileUpload<IReadOnlyList<IBrowserFile>> _fileUpload = null!;
    private ModelFluentValidator _validationRules = new();

    private const string DefaultDragClass = "relative rounded-lg border-2 border-dashed pa-4 mt-4 mud-width-full mud-height-full z-10";
    private string _dragClass = DefaultDragClass;
    private bool _isUploading;

    private async Task Upload()
    {
        // Clears the parent's state first, so an error from an earlier upload cannot block this
        // one's preview.
        await ClearUploadState.InvokeAsync();
        _isUploading = true;
        if (_model.Files is not null)
        {
            // Only the first selected file is passed on.
            await OnFileUpload.InvokeAsync(_model.Files.First());

            // These parameters are read after the awaited callback, so they hold whatever the
            // parent set while handling this file.
            if (string.IsNullOrWhiteSpace(FileUploadError) && ShowFileUpladPreview)
            {
                await OnFileUploadCompleted.InvokeAsync();

                var parameters = new DialogParameters<FilePreviewDialog>();
                parameters.Add(x => x.InvoicePreviewData, FileUploadResponse);

                // With BackdropClick off, clicking outside the dialog does not close it.
                await Dialog.ShowAsync<FilePreviewDialog>("File Preview", parameters, new DialogOptions { BackdropClick = false });
            }
        }

        // Runs on both the success and the error path, so the picker is always emptied.
        _isUploading = false;
        await ClearAsync();
    }

    private async Task ClearAsync()
    {
        _model = new();
        await _form.ResetAsync();
    }

    private void SetDragClass()
    {
        // Adds the primary border class while a file is dragged over the area; ClearDragClass
        // restores the base classes.
        _dragClass = @$"{DefaultDragClass} mud-border-primary";
    }

    private void ClearDragClass()
    {
        _dragClass = DefaultDragClass;
    }

    public class Model
    {
        public IReadOnlyList<IBrowserFile> Files { get; set; } = new List<IBrowserFile>();
    }

    public class ModelFluentValidator : AbstractValidator<Model>
    {
        public ModelFluentValidator()
        {
            RuleFor(x => x.Files).NotEmpty().WithMessage("There must be at least 1 file.");
        }

        /// <summary>
        /// Adapts the validator to MudForm's per-field signature by validating only the named
        /// property. An empty Files list yields "There must be at least 1 file."; a valid one
        /// yields an empty array.
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue =>
            async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<Model>.CreateWithOptions((Model)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();
                return result.Errors.Select(e => e.ErrorMessage);
            };
    }
}
