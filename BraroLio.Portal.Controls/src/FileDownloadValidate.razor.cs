/*
 * Code-behind for a download form where the user picks primary and/or EDI file links. The picks
 * are combined into one FileLinkType, which goes to the parent through OnValidate on start and on
 * each change, and through OnSubmit on submit. Validating, Submitting and ErrorMessage come from
 * the parent.
 */
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls;

public partial class FileDownloadValidate : AlsalioControlComponentBase
{
    [Parameter]
    public int EstimateTimeSec { get; set; }

    [Parameter]
    public int? FileNumber { get; set; } = 0;

    [Parameter]
    public bool Validating { get; set; }

    [Parameter]
    public string ErrorMessage { get; set; } = string.Empty;

    [Parameter]
    public bool Submitting { get; set; }

    [Parameter]
    public EventCallback<FileLinkType> OnSubmit { get; set; }

    [Parameter]
    public EventCallback<FileLinkType> OnValidate { get; set; }

    [Parameter]
    public bool EnableEdiDownload { get; set; }

    private bool _primarySelected = true;
    private bool _ediSelected;

    /// <summary>
    /// Starts as Primary to match _primarySelected, so the first validation in OnInitializedAsync
    /// is for the primary link.
    /// </summary>
    private FileLinkType? _fileLinkType = FileLinkType.Primary;

    protected override async Task OnInitializedAsync()
    {
        if (_fileLinkType != null)
        {
            await OnValidate.InvokeAsync(_fileLinkType.Value);
        }

        await base.OnInitializedAsync();
    }

    async void OnFileTypeChange()
    {
        _fileLinkType = GetFileLinkType();

        // With both choices cleared the type is null, so OnValidate is not raised and a later
        // HandleSubmit sends nothing.
        if (_fileLinkType != null)
        {
            await OnValidate.InvokeAsync(_fileLinkType.Value);
        }

        StateHasChanged();
    }

    private FileLinkType? GetFileLinkType()
    {
        if (_primarySelected || _ediSelected)
        {
            // OR'ed as flags: with both selected the result is Primary | Edi. With only EDI it is
            // Edi OR'ed with None.
            return (_primarySelected ? FileLinkType.Primary : FileLinkType.None) |
                   (_ediSelected ? FileLinkType.Edi : FileLinkType.None);
        }

        return null;
    }

    private async Task HandleSubmit()
    {
        if (_fileLinkType != null)
        {
            await OnSubmit.InvokeAsync(_fileLinkType.Value);
        }

        StateHasChanged();
    }
}
