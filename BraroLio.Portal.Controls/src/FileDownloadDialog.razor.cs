/*
 * Runs a three-step download dialog chosen by _currentStep: step 1 validates and submits, step 2
 * shows preparation progress, step 3 offers the finished file. Validation sends a ValidateOnly
 * request to get a time estimate. Submission sends the real request, stores the returned file
 * request id and moves to step 2. A timer started in OnInitialized ticks every two seconds; during
 * step 2 it polls the request's status, copies the progress into fields and switches the step from
 * that status. Cancelling asks the API to cancel the request. Dispose stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls;
public class FileDownloadDialog : AlsalioControlComponentBase, IDisposable
{
    /// <summary>
    /// Step 1 shows validation and submit, 2 shows progress and 3 shows the finished download. Any
    /// other value renders nothing inside the dialog.
    /// </summary>
    private int _currentStep = 1;
    private string _errorMessage = string.Empty;
    private bool _downloadValidating;
    private bool _downloadSubmitting;
    private bool _enableEdiDownload;
    private int? _fileRequestId;
    /// <summary>
    /// Estimated seconds taken from the latest validate or submit response. Because the field is
    /// static, every instance of the dialog shares it.
    /// </summary>
    private static int _estimateTimeSec;
    /// <summary>
    /// Seeded from the static estimate when the instance is created. Each poll replaces it with the
    /// server's TimeEstimation.
    /// </summary>
    private string _remainingTime = FormatHelper.FormatSeconds( _estimateTimeSec);
    /// <summary>
    /// Created in OnInitialized and disposed in Dispose.
    /// </summary>
    private System.Threading.Timer _timer;
    private double? _completedPercentage;
    private int? _completedFileNumber;
    private string _downloadToken = string.Empty;
    private string _fileName = string.Empty;
    private OrgService _orgService;

    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; }

    /// <summary>
    /// The items to download. Their count is shown as FileNumber, and any item of type ACCPAY turns
    /// on the EDI download option.
    /// </summary>
    [Parameter]
    public List<TransactionDownloadRequestItemDto> TransactionDownloadRequestItem { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DialogContent", (RenderFragment)(content =>
        {
            if (_currentStep == 1)
            {
                content.OpenComponent<FileDownloadValidate>(2);
                content.AddComponentParameter(3, "EnableEdiDownload", _enableEdiDownload);
                content.AddComponentParameter(4, "FileNumber", (int?)TransactionDownloadRequestItem.Count);
                content.AddComponentParameter(5, "EstimateTimeSec", _estimateTimeSec);
                content.AddComponentParameter(6, "Validating", _downloadValidating);
                content.AddComponentParameter(7, "Submitting", _downloadSubmitting);
                content.AddComponentParameter(8, "OnSubmit", EventCallback.Factory.Create<FileLinkType>(this, OnSubmitDownload));
                content.AddComponentParameter(9, "OnValidate", EventCallback.Factory.Create<FileLinkType>(this, OnValidateCallBack));
                content.AddComponentParameter(10, "ErrorMessage", _errorMessage);
                content.CloseComponent();
            }

            if (_currentStep == 2)
            {
                content.OpenComponent<FileDownloadPreparing>(11);
                content.AddComponentParameter(12, "RemainingTime", _remainingTime);
                content.AddComponentParameter(13, "CompletedPercentage", _completedPercentage);
                content.AddComponentParameter(14, "CompletedFileNumber", _completedFileNumber);
                content.AddComponentParameter(15, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
                content.CloseComponent();
            }

            if (_currentStep == 3)
            {
                content.OpenComponent<FileDownloadComplete>(16);
                content.AddComponentParameter(17, "FileName", _fileName);
                content.AddComponentParameter(18, "DownloadToken", _downloadToken);
                content.CloseComponent();
            }
        }));
        // An empty fragment, so the dialog's action area renders nothing.
        builder.AddComponentParameter(19, "DialogActions", (RenderFragment)(_ => { }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
    }


    protected override void OnParametersSet()
    {
        // Recomputed on every parameter update. For example, a list holding one ACCPAY item among
        // others gives true, and an empty list gives false.
        _enableEdiDownload = TransactionDownloadRequestItem.Any(item => item.TransactionType == AccountFinanceType.ACCPAY);
        StateHasChanged();
        base.OnParametersSet();
    }

    /// <summary>
    /// A due time of 0 makes the first tick fire at once. Ticks run on thread-pool threads, so
    /// re-rendering goes through InvokeAsync onto the renderer's context.
    /// </summary>
    protected override void OnInitialized()
    {
        // Create a timer that triggers every 2 seconds
        _timer = new System.Threading.Timer(async _ =>
        {
            // Polls only while preparing and only after a submit has returned an id; at other
            // times a tick only re-renders.
            if (_currentStep == 2 && _fileRequestId != null)
            {
                GetFileRequestById(_fileRequestId.Value);
            }
            // Runs on every tick whatever the step, which also displays step changes made by
            // OnCancel.
            await InvokeAsync(StateHasChanged);
        }, null, 0, 2000);
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }

    /// <summary>
    /// Sends the same items with ValidateOnly set, so the server returns an estimated time without
    /// starting a download. A failure sets the generic error message. The finally block clears the
    /// validating flag on both paths.
    /// </summary>
    private async Task OnValidateCallBack(FileLinkType type)
    {
        var requestBody = new TransactionRequestDownloadDto()
        {
            NoCache = true,
            ValidateOnly = true,
            Items = TransactionDownloadRequestItem,
            DownloadType = type
        };

        _downloadValidating = true;
        try
        {
            var response = await _orgService?.Api.FileDownloadRequest.DownloadAsync(requestBody);
            _estimateTimeSec = response.EstimatedTimeInSeconds;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            _errorMessage = "Oops! Something went wrong. Please try again later.";
        }
        finally
        {
            _downloadValidating = false;
        }
    }

    /// <summary>
    /// Clears the error, posts the real request and keeps its estimate and FileRequestId. Moving to
    /// step 2 makes the next timer tick start polling. On an exception it returns to step 1 with
    /// the error message. StateHasChanged at the end refreshes the dialog after either path.
    /// </summary>
    private async void OnSubmitDownload(FileLinkType type)
    {
        try
        {
            var requestBody = new TransactionRequestDownloadDto()
            {
                NoCache = true,
                ValidateOnly = false,
                Items = TransactionDownloadRequestItem,
                DownloadType = type
            };
            _downloadSubmitting = true;
            _errorMessage = string.Empty;
            var response = await _orgService?.Api.FileDownloadRequest.DownloadAsync(requestBody);
            _estimateTimeSec = response.EstimatedTimeInSeconds;
            _fileRequestId = response.FileRequestId;
            _downloadSubmitting = false;
            _currentStep = 2;

        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            _errorMessage = "Oops! Something went wrong. Please try again later.";
            _currentStep = 1;
            _downloadSubmitting = false;
        }

        StateHasChanged();
    }

    /// <summary>
    /// Copies completed percentage, completed file count and a formatted time estimate into fields.
    /// The status then picks the step: Completed moves to step 3 and stores the token and file name
    /// passed to FileDownloadComplete. Pending or Processing stays on step 2. Every other status
    /// returns to step 1.
    /// </summary>
    private async void GetFileRequestById(int id)
    {
        var result = await _orgService?.Api.FileDownloadRequest.GetFileDownloadRequestById(id);
        _completedPercentage = result.CompletedPercentage;
        _completedFileNumber = result.TotalCompletedFile;
        // TimeEstimation is cast to int before formatting, so any fractional part is dropped.
        _remainingTime = FormatHelper.FormatSeconds((int)result.TimeEstimation);
        if (result.Status == FileDownloadStatus.Completed)
        {
            _currentStep = 3;
            _downloadToken = result.DownloadToken;
            _fileName = result.FileName;
        }
        else if (result.Status == FileDownloadStatus.Processing || result.Status == FileDownloadStatus.Pending)
        {
            _currentStep = 2;
        }
        else
        {
            _currentStep = 1;
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Does nothing until a submit has produced a request id. Only a Cancelled reply returns the
    /// dialog to step 1; any other status leaves the step as it is.
    /// </summary>
    private async void OnCancel()
    {
        if (_fileRequestId == null)
        {
            return;
        }

        var result = await _orgService?.Api.FileDownloadRequest.CancelFileDownloadRequestById(_fileRequestId.Value);

        if (result.Status == FileDownloadStatus.Cancelled)
        {
            _currentStep = 1;
        }
    }
}
